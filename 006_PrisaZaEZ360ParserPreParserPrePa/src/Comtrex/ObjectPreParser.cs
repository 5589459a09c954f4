/*
 * Base of the Comtrex element strategies: it holds the owning ComtrexPreParser, whose location,
 * parser type and repository feed SetProperties, and the ParserEventModule instance the results
 * are sent through. The strategies create their object, set its checksum, call SetProperties, then
 * send it.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.Modules;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Comtrex
{
    internal abstract class ObjectPreParser : IObjectPreParser
    {
        protected readonly ComtrexPreParser _baseParser;
        protected readonly ParserEventModule _parserEventModule;

        protected ObjectPreParser(ComtrexPreParser baseParser)
        {
            _baseParser = baseParser;
            _parserEventModule = ParserEventModule.GetInstance();
        }

        public abstract void Parse(XElement body, Message message);

        /// <summary>
        /// Copies times, location and ID from the message, the element as raw data, the number from the element's Number
        /// attribute and the register from its Register/@Number; an unknown register number is
        /// built under controller 1 of the location.
        /// </summary>
        protected void SetProperties(IPreParserObject preParserObject, XElement body, Message message)
        {
            preParserObject.Utc = message.Utc;
            preParserObject.UtcTime = message.UtcTime;
            preParserObject.LocalTime = message.LocalTime;
            preParserObject.Location = _baseParser.Location;
            // Null when the element has no Number attribute; otherwise trimmed of surrounding
            // whitespace.
            preParserObject.NumberRaw = body.Attribute("Number")?.Value.Trim();
            preParserObject.RawData = body.ToString();
            preParserObject.RawDataID = message.ID;

            // A missing Register element or Number, or non-integer text, leaves Register unset;
            // Number="7" looks up register 7 among the repository's registers for this location.
            if (int.TryParse(body.Element("Register")?.Attribute("Number")?.Value, out int registerNumber))
            {
                var register = SearchEngine.SearchRegister(_baseParser.ParserType, _baseParser.Repository.Registers.Values, registerNumber, SearchBy.NUMBER, _baseParser.Location);
                if (register == null)
                {
                    // This register is only attached to the object, not stored in the repository;
                    // with no location its Controller is null.
                    register = new Register { Number = registerNumber, Controller = _baseParser.Location?.GetController(1) };
                }

                preParserObject.Register = register;
            }
        }
    }
}
