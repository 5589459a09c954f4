/*
 * Carries one parsed message body, or a merged package of bodies, with its location, times and
 * number, plus the IDs of every raw message it came from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.DATAEXCHANGEAPI.Models
{
    public class DATAEXCHANGEAPIMessage
    {
        public IList<long> RawDataIDs { get; set; }
        /// <summary>
        /// The first raw message ID, or 0 when the list is empty.
        /// </summary>
        public long RawDataID => RawDataIDs.FirstOrDefault();
        public string RawData => Body.ToString();
        public XElement Body { get; set; }
        public long Number { get; set; }
        public MessageType MessageType { get; set; }
        public Location Location { get; set; }
        public ulong Checksum { get; set; }
        public Int64 Utc { get; set; }
        public DateTime UtcTime { get; set; } 

        public DateTime LocalTime { get; set; }
    }
}
