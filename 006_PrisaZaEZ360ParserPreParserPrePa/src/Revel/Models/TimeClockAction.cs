/*
 * Holds one clock-in or clock-out action until it is sent: the message body, its source message
 * ID, the OrderNumber text, and timing and location data. GenerateOutputRawData wraps the body in
 * a TimeClock element, and IsProcessed marks it as sent.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.Models
{
    public class TimeClockAction
    {
        public bool IsProcessed { get; set; }
        public XElement RawData { get; set; }
        public long RawDataID { get; set; }
        public string Number { get; set; }

        public string GenerateOutputRawData()
        {
            var rawData = new XElement("TimeClock");
            rawData.Add(RawData);

            return rawData.ToString();
        }

        public ulong Checksum { get; set; }

        public DateTime UtcTime { get; set; }

        public long Utc { get; set; }

        public DateTime LocalTime { get; set; }

        public Location Location { get; set; }

        public Controller Controller { get; set; }
        public Register Register { get; set; }


    }
}
