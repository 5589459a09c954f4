/*
 * Builds pre-parser result objects of any IPreParserObject type that has a parameterless
 * constructor. It copies the WinRest object's Number into NumberRaw and takes the UTC flag and the
 * UTC and local times from the source message. Location is fixed when the creator is constructed.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Models;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Creators
{
    internal class PreParserObjectCreator : IPreParserObjectCreator
    {
        private readonly Location _location;

        public PreParserObjectCreator(Location location)
        {
            _location = location;
        }
        public T Create<T>(IWinRestObject winRestObject) where T : IPreParserObject, new()
        {
            return new T
            {
                NumberRaw = winRestObject.Number,
                Utc = winRestObject.Message.Utc,
                UtcTime = winRestObject.Message.UtcTime,
                LocalTime = winRestObject.Message.LocalTime,
                Location = _location
            };
        }
    }
}
