/*
 * Holds one Revel order while its action messages arrive. Messages are appended to Actions in
 * arrival order, and IsCheckClosed reflects whether the latest one was a Close Order. IsProcessed
 * marks that the order has been sent, after which RevelPreParser drops it on the next Parse call.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revel.Models
{
    public class Check
    {
        public long CheckID { get; set; }
        public bool IsCheckClosed { get; set; }
        public bool IsProcessed { get; set; }
        public DateTime LastModification { get; set; }
        public DateTime TransactionDate { get; set; }
        public List<SpyMessage> Actions { get; set; }

        public string GenerateOutputRawData()
        {
            var rawData = new XElement("Transaction");

            // Each action's body, with its UtcTime attribute ensured by AsXml, is appended in list
            // order. Actions must not be null, and AddNewCheck always supplies a new list.
            Actions.ForEach(e => rawData.Add(e.AsXml()));

            return rawData.ToString();
        }

        public ulong Checksum { get; set; }

        public DateTime UtcTime { get; set; }

        public long Utc { get; set; }

        public DateTime LocalTime { get; set; }

        public Location Location { get; set; }

        public Controller Controller { get; set; }
        public Register Register { get; set; }

        private readonly ILogging logger = MainLogger.GetLogger;
    }
}
