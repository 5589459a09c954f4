/*
 * Collects the Simphony events that share one transaction guid, with the message that opened it,
 * its register and its status; MessageProcessor fills it, and MessageSender takes checksum and UTC
 * fields from StartingMessage and raw data from Events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities
{
    internal class ProtoTransaction
    {
        public int Id { get; set; }
        public string Guid { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime UtcDate { get; set; }
        public Message StartingMessage { get; set; }
        /// <summary>
        /// Packs the start date as yyyyMMdd in one integer: day 7 of month 4 in year Y gives
        /// Y*10000 + 400 + 7.
        /// </summary>
        public int BusinessDayKey => StartDate.Day + StartDate.Month * 100 + StartDate.Year * 10000;
        public List<SimphonyEvent> Events { get; }

        public int RegisterNumber { get; set; }
        public SimphonyRegister Register { get; set; }
        public TransactionStatus Status { get; set; }

        public ProtoTransaction(Message message)
        {
            Events = new List<SimphonyEvent>();
            StartingMessage = message;
        }

        /// <summary>
        /// Message IDs in the order events were added, passed along with every sent object.
        /// </summary>
        public long[] GetMessagesIDs()
        {
            return Events.Select(k => k.Message.ID).ToArray();
        }

        public override string ToString()
        {
            return $"Id: {Id},  StartDate: {StartDate:O}, BussinessDaykey: {BusinessDayKey}, Status: {Status}";
        }
    }
}
