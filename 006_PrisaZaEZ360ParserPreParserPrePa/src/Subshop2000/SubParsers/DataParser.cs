/*
 * Wraps one table element of a message in a "Data" element whose type attribute names the table
 * kind, then sends it. The message's own ID is its raw data ID.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.SubParsers
{
    /// <summary>
    /// Sends a store data table (employees, products, store info…) as data of its type.
    /// </summary>
    class DataParser
        : SubParser
    {
        /// <summary>
        /// Written into the type attribute through ToString, so the enum member name becomes the
        /// attribute value.
        /// </summary>
        private readonly DataTransmissionType dataType;

        public DataParser(DataTransmissionType dataType, INotifyPreParser preparserNotifier, IPreParserResultSender preparserResultSender,
            ParserType parserType, Repository repository, Location location, Stack<long> processedIds)
            : base(preparserNotifier, preparserResultSender, parserType, repository, location, processedIds)
        {
            this.dataType = dataType;
        }

        public override void Parse(Message message, XElement tableBody)
        {
            XElement data = xmlHelper.CreateXmlHeader("Data");
            xmlHelper.AddAttribute(data, "type", dataType.ToString());
            // Adds a copy of the table, so tableBody stays in its own document unchanged.
            data.Add(new XElement(tableBody));

            preparserResultSender.OnSendData(message, data, new long[] { message.ID });
        }
    }
}
