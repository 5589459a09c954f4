/*
 * Holds one journal line read from a message body: register, terminal transaction number,
 * employee, local timestamp and text, along with the source message ID and its UTC time.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities
{
    public class JournalEntry
    {
        public int RegisterID { get; set; }

        public DateTime Timestamp { get; set; }

        public int TermTransID { get; set; }

        public int EmployeeID { get; set; }

        public string JournalText { get; set; }

        public long MessageId { get; set; }

        public DateTime Utc { get; set; }

        /// <summary>
        /// The transaction id comes before the employee id, and both callers shown pass their
        /// values in that order.
        /// </summary>
        public JournalEntry(
            long messageId,
            int registerId,
            int transactionId,
            int employeeId,
            DateTime date,
            DateTime utc,
            string str)
        {
            MessageId = messageId;
            RegisterID = registerId;
            TermTransID = transactionId;
            EmployeeID = employeeId;
            // Timestamp is the time parsed from the body, while Utc is the receive time of the
            // message.
            Timestamp = date;
            Utc = utc;

            JournalText = str;
        }
    }
}
