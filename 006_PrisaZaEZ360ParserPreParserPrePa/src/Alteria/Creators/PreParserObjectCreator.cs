/*
 * Builds a fresh pre-parser record of any requested type and fills it with the raw number, the
 * source message's UTC flag and times, and a shared Location.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Creators.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Entities;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Creators
{
    internal class PreParserObjectCreator : IPreParserObjectCreator
    {
        private readonly Location _location;

        public PreParserObjectCreator(Location location)
        {
            _location = location;
        }

        public T Create<T>(IAlteriaObject alteriaObject)
            where T : IPreParserObject, new()
        {
            var obj = new T();

            obj.NumberRaw = alteriaObject.Number;
            obj.Utc = alteriaObject.Message.Utc;
            obj.UtcTime = alteriaObject.Message.UtcTime;
            obj.LocalTime = alteriaObject.Message.LocalTime;
            // Every record created by one instance receives the same Location reference passed to
            // its constructor.
            obj.Location = _location;

            return obj;
        }
    }
}
