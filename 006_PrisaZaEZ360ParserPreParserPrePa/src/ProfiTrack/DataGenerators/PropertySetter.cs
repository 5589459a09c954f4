/*
 * Fills in the register and raw data of a pre-parser object from its raw ProfiTrack record. It
 * looks registers up in the repository and location of the shared pre-parser.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions;
using Newtonsoft.Json;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.DataGenerators
{
    class PropertySetter
    {
        private ProfiTrackPreParser preParser;

        public PropertySetter(ProfiTrackPreParser preParser)
        {
            this.preParser = preParser;
        }

        /// <summary>
        /// Searches the repository's registers by number, for the ProfiTrack parser type, within
        /// the pre-parser's location. The object's Location must already be set, because the
        /// fallback reads it.
        /// </summary>
        public void SetRegister(IPreParserObject @object, RawTransaction rawTransaction)
        {
            var registerId = rawTransaction.RegisterID;
            var register = SearchEngine.SearchRegister
            (ParserType.PROFITRACK, preParser.Repository.Registers.Values, registerId, SearchBy.NUMBER, preParser.Location);

            if (register == null)
            {
                // When no register matches, a new Register is built with the record's register ID
                // and the location's controller 1. Here it is only attached to this object and is
                // not stored in the repository.
                var controller = @object.Location.GetController(1);
                register = new Register()
                {
                    Number = registerId,
                    Controller = controller,
                };
            }

            @object.Register = register;
        }

        public void SetRawData(IPreParserObject @object, RawTransaction rawTransaction)
        {
            // Serializes with the record's runtime type and TypeNameHandling.All, so the JSON
            // carries $type names and keeps the fields of the actual subtype. Indented only
            // affects the layout of the output.
            var serializedRawData = JsonConvert.SerializeObject(rawTransaction, rawTransaction.GetType()
                , Formatting.Indented, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All });
            @object.RawData = serializedRawData;
        }
    }
}
