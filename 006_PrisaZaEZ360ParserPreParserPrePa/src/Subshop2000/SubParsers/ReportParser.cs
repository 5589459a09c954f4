/*
 * Wraps a whole table in a Report element whose type attribute holds the table's local name, and
 * sends it with the message through the result sender; the rows are never read one by one.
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
    /// Sends a control or delivery table as one report, named by the table.
    /// </summary>
    class ReportParser
        : SubParser
    {
        public ReportParser(INotifyPreParser preparserNotifier, IPreParserResultSender preparserResultSender,
            ParserType parserType, Repository repository, Location location, Stack<long> processedIds)
            : base(preparserNotifier, preparserResultSender, parserType, repository, location, processedIds)
        {
        }

        public override void Parse(Message message, XElement tableBody)
        {
            XElement report = xmlHelper.CreateXmlHeader("Report");
            xmlHelper.AddAttribute(report, "type", tableBody.Name.LocalName);
            // The table is cloned, so later changes to the report do not touch the caller's tree.
            report.Add(new XElement(tableBody));

            // The only id sent is the message's own.
            preparserResultSender.OnSendReport(message, report, new long[] { message.ID });
        }
    }
}
