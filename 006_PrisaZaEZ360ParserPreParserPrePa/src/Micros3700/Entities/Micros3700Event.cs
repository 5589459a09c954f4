/*
 * Holds one event cut out of the message stream: its body lines, the set of messages that supplied
 * them, and the transaction number, register, date and type assigned to it. AddLine builds the
 * body and the message set together. Events are compared and hashed only by their body lines, so
 * two events with equal text count as the same event whatever their other fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities
{
    internal class Micros3700Event
    {
        /// <summary>
        /// Starts with empty line and message collections; the start message is kept apart and is
        /// only placed in Messages if it is also passed to AddLine.
        /// </summary>
        public  Micros3700Event(Message message, int transactionId, string registerName, DateTime date, MessageType type, string language)
        {
            StartMessage = message;
            TransactionId = transactionId;
            RegisterName = registerName;
            Date = date;
            Type = type;
            Messages = new HashSet<Message>();
            BodyLines = new List<string>();
            Language = language;
        }

        public Message StartMessage { get; set; }

        public HashSet<Message> Messages { get; set; }

        public int TransactionId { get; set; }
        public string RegisterName { get; set; }

        public DateTime Date { get; set; }

        public MessageType Type { get; set; }

        public List<string> BodyLines { get; set; }

        public bool IsCloseEvent { get; set; }

        public bool IsMerchantCopy { get; set; }

        public bool IsRealDate { get; set; }

        /// <summary>
        /// Packs the date as a yyyyMMdd-shaped integer; for example, day 7 of month 11 gives 7 +
        /// 1100 + year × 10000, so events on the same calendar day share a key regardless of time
        /// of day.
        /// </summary>
        public int BusinessDayKey => Date.Day + Date.Month * 100 + Date.Year * 10000;

        public string Language { get; set; }

        public string Checksum { get; private set; }

        /// <summary>
        /// Each line is always appended, but a message is recorded once, so a message contributing
        /// several lines appears once in Messages.
        /// </summary>
        public void AddLine(string line, Message message)
        {
            BodyLines.Add(line);
            if (!Messages.Contains(message))
            {
                Messages.Add(message);
            }
        }

        public void AddLine(Line line)
        {
            AddLine(line.Content, line.Origin);
        }

        /// <summary>
        /// Each line is followed by the platform newline, the text is hashed as UTF-8 with MD5, and
        /// the hyphens are removed from the hex, giving a 32-character uppercase string; the result
        /// depends on line order and on every character.
        /// </summary>
        public void CalculateChecksum()
        {
            var linesBuilder = new StringBuilder();
            BodyLines.ForEach(l => linesBuilder.AppendLine(l));
            string concatLines = linesBuilder.ToString();

            using (MD5 md5 = MD5.Create())
            {
                Checksum = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(concatLines))).Replace("-", string.Empty);
            }
        }

        public override string ToString()
        {
            return $"TransactionId: {TransactionId}, RegisterId: {RegisterName}, Date: {Date}, BusinessDayKey: {BusinessDayKey}, Type: {Type}, Message: {StartMessage.ID}";
        }

        /// <summary>
        /// Two events are equal when they have the same number of body lines and each pair at the
        /// same position matches ordinally; dates, ids and messages are ignored.
        /// </summary>
        public bool Equals(Micros3700Event micros3700Event)
        {
            if (BodyLines.Count != micros3700Event.BodyLines.Count)
            {
                return false;
            }

            return !BodyLines.Where((t, i) => !t.Equals(micros3700Event.BodyLines[i])).Any();
        }
    }
}
