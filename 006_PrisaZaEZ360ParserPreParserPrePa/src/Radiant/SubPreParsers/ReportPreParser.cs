/*
 * Turns a message batch into a Report that carries the first message's UtcTime, Utc, LocalTime and
 * ID plus the supplied location; SubPreParser also sends every data type it has no other case for
 * here.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.SubPreParsers
{
    class ReportPreParser : IBasicPreParser
    {
      
        public ReportPreParser() 
        {
        }

        public IPreParserObject Parse(List<Message> messages, Location location)
        {
            Report report = new Report();

            report.UtcTime = messages.FirstOrDefault().UtcTime;
            report.Utc = messages.FirstOrDefault().Utc;
            report.LocalTime = messages.FirstOrDefault().LocalTime;
            report.Location = location;

            // RawDataID and ID get the same value, the first message's ID.
            report.RawDataID = messages.FirstOrDefault().ID;
            report.ID = messages.FirstOrDefault().ID;

            return report;
        }


    }
}
