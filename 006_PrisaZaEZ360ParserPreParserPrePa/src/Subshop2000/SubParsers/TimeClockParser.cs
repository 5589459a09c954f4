/*
 * Turns every row of a table into a TimeClock sent through the result sender. Each time clock's
 * raw data holds the table's name and attributes plus that one row. An empty table marks the
 * message as invalid input and sends nothing.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.TimeClocks;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.SubParsers
{
    /// <summary>
    /// Sends each row of a timclockTable as one time clock of the row's register.
    /// </summary>
    class TimeClockParser
        : SubParser
    {
        public TimeClockParser(INotifyPreParser preparserNotifier, IPreParserResultSender preparserResultSender,
            ParserType parserType, Repository repository, Location location, Stack<long> processedIds)
            : base(preparserNotifier, preparserResultSender, parserType, repository, location, processedIds)
        {
        }

        public override void Parse(Message message, XElement tableBody)
        {
            if (!tableBody.Elements().Any())
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                preparserNotifier.OnWarning(string.Format("{0} Xml doesn't have any nodes (MessageID={1}).", parserType, message.ID));
                return;
            }

            foreach (XElement row in tableBody.Elements())
            {
                // A fresh header is made per row, so a table with three rows gives three time
                // clocks, each with a one-row copy of the table.
                XElement posoutput = xmlHelper.CreateXmlHeader(tableBody);
                posoutput.Add(new XElement(row));

                // regN picks the register, with 0 when it is absent or does not parse, and a
                // missing transN becomes an empty NumberRaw. LocalTime comes from received_on, or
                // else the message's local time, so it is the same for every row.
                TimeClock timeClock = new TimeClock
                {
                    Location = location,
                    Register = SearchEngine.SearchRegister(ParserType.SUBSHOP2000, repository.Registers.Values, GetRegisterNumber(row), SearchBy.NUMBER, location),
                    NumberRaw = xmlHelper.GetElementFromXml(row, "transN") ?? string.Empty,
                    Checksum = message.Checksum,
                    Utc = (long)location.UTC,
                    LocalTime = GetMessageControllerDate(tableBody, message),
                    UtcTime = message.UtcTime,
                    RawData = xmlHelper.XmlToString(posoutput),
                    RawDataID = message.ID
                };

                // All time clocks of the table carry the same message id.
                preparserResultSender.OnSendTimeClock(timeClock, posoutput, new long[] { message.ID });
            }
        }
    }
}
