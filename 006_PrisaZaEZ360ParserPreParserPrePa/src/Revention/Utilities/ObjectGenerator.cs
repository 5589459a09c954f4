/*
 * Builds a time clock, transaction or data object from the first event of a ReventionObject,
 * stamping it with the shared location.
 */
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Models;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Utilities
{
    internal class ObjectGenerator
    {
        private Location _location;

        public ObjectGenerator(Location location)
        {
            _location = location;
        }

        public T GenerateObject<T>(ReventionObject reventionObject)
            where T : IPreParserObject, new()
        {
            var reventionEvent = reventionObject.ReventionEvents.First();
            return new T
            {
                NumberRaw = reventionEvent.UtcTime.ToString("yyMMddhhmmsstt"),
                Utc = reventionEvent.Utc,
                UtcTime = reventionEvent.UtcTime,
                LocalTime = reventionEvent.LocalTime,
                Location = _location
            };
        }
    }
}
