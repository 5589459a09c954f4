/*
 * Holds one decoded Simphony message: the ids tying it to a transaction and register, its local
 * and UTC times, its type string and its XML body. An empty TransactionGuid routes it to register
 * handling in MessageProcessor.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities
{
    internal class SimphonyEvent
    {
        public Message Message { get; set; }
        public int TransactionId { get; set; }
        public string TransactionGuid { get; set; }
        public int RegisterId { get; set; }
        public string RegisterName { get; set; }
        public DateTime Date { get; set; }
        public DateTime Utc { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// PropertySetter adds a UtcTime attribute to this element in place when it is absent.
        /// </summary>
        public XElement Body { get; set; }
        public int BusinessDayKey => Date.Day + Date.Month * 100 + Date.Year * 10000;

        public override string ToString()
        {
            return $"TransactionId: {TransactionId}, RegisterId: {RegisterId}, Date: {Date}, BusinessDayKey: {BusinessDayKey}, Type: {Type}, Message: {Message.ID}";
        }
    }
}
