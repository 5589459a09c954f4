/*
 * Represents one Xpient transaction: its header values, its register and the events gathered for
 * it, whose message IDs GetMessagesIDs returns in list order. One constructor starts empty from a
 * message; the other starts from a single event and that event's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities
{
    internal class XpientTransaction
    {
        public int Id { get; set; }
        public DateTime StartDate { get; set; }
        public Message StartingMessage { get; set; }
        public int RegisterNumber { get; set; }
        public int EmployeeNumber { get; set; }
        /// <summary>
        /// Packs the start date into yyyyMMdd digits; for example, day 7 of month 3 makes the key
        /// end in 0307.
        /// </summary>
        public int BusinessDayKey => StartDate.Day + StartDate.Month * 100 + StartDate.Year * 10000;
        public XpientRegister Register { get; set; }
        public List<XpientEvent> Events { get; }
        public bool Training { get; set; }

        public XpientTransaction(Message message)
        {
            Events = new List<XpientEvent>();
            StartingMessage = message;
        }

        public XpientTransaction(XpientEvent xpientEvent)
        {
            Events = new List<XpientEvent> { xpientEvent };
            StartingMessage = xpientEvent.Message;
        }

        public long[] GetMessagesIDs()
        {
            return Events.Select(k => k.Message.ID).ToArray();
        }
        public override string ToString()
        {
            return $"Id: {Id},  StartDate: {StartDate:O}, BussinessDaykey: {BusinessDayKey} Events: {Events.Count}";
        }
    }
}
