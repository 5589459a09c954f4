/*
 * Builds a TimeClock for clock-in and clock-out batches by copying the first message's UtcTime,
 * Utc, LocalTime and ID and attaching the given location. It uses the same field mapping as the
 * other basic pre-parsers.
 */
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.SubPreParsers
{
    class TimeClockPreParser : IBasicPreParser
    {

        public TimeClockPreParser()
        {
        }

        public IPreParserObject Parse(List<Message> messages, Location location)
        {
            TimeClock timeClock = new TimeClock();

            timeClock.UtcTime = messages.FirstOrDefault().UtcTime;
            timeClock.Utc = messages.FirstOrDefault().Utc;
            timeClock.LocalTime = messages.FirstOrDefault().LocalTime;
            timeClock.Location = location;

            timeClock.RawDataID = messages.FirstOrDefault().ID;
            timeClock.ID = messages.FirstOrDefault().ID;

            return timeClock;
        }
    }
}
