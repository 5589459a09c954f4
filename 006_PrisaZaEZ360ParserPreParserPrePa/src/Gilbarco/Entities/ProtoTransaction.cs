/*
 * Gathers the journal entries that belong to one transaction still being built, keyed by
 * transaction id, register and employee. Entries are only ever appended to Actions, so the last
 * entry is the newest one added. GetMessagesIDs and GetLastActionDate both read from that list.
 * Flags record suspension, resumption, refund and merging. A repository increments AgeFactor to
 * find stale instances, and a merger uses PumpId, OriginalTransactionId and LastTransactionId to
 * join a resumed transaction onto its suspended one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities
{
    public class ProtoTransaction
    {
        public int Id { get; }

        public MessageType Type { get; set; }

        public int RegisterId { get; }

        public int EmployeeId { get; }

        public int PumpId { get; private set; }

        /// <summary>
        /// The merger looks for a suspended transaction whose LastTransactionId equals this value.
        /// It stays 0 until a caller sets it.
        /// </summary>
        public int OriginalTransactionId { get; set; }

        /// <summary>
        /// Starts equal to Id and is moved forward when another transaction is merged in by
        /// original number, so the chain can be found again under its newest number.
        /// </summary>
        public int LastTransactionId { get; set; }

        public bool IsSuspended { get; set; }

        public bool IsResumed { get; set; }

        public bool IsRefund { get; set; }

        /// <summary>
        /// Set to true by both merge paths on the transaction they return.
        /// </summary>
        public bool IsWeird { get; set; }

        public DateTime StartTime { get; }

        public Message StartMessage { get; }

        public List<JournalEntry> Actions { get; }

        /// <summary>
        /// Raised by one on each repository aging pass, and the transaction is dropped once it
        /// reaches 100.
        /// </summary>
        public int AgeFactor { get; set; }

        public ProtoTransaction(
            int id,
            MessageType type,
            int registerId,
            int employeeId,
            DateTime startTime,
            Message startMessage)
        {
            Id = id;
            Type = type;
            RegisterId = registerId;
            EmployeeId = employeeId;
            StartTime = startTime;
            StartMessage = startMessage;

            Actions = new List<JournalEntry>();

            IsSuspended = false;
            IsResumed = false;
            IsRefund = false;
            IsWeird = false;
            PumpId = 0;
            OriginalTransactionId = 0;
            LastTransactionId = id;

            AgeFactor = 0;
        }

        public void AddEntry(
            long messageId,
            int registerId,
            int employeeId,
            int transactionId,
            DateTime entryDate,
            DateTime entryUtc,
            string entryString)
        {
            // JournalEntry takes the transaction id before the employee id.
            Actions.Add(new JournalEntry(messageId, registerId, transactionId, employeeId, entryDate, entryUtc, entryString));
        }

        public void AddEntry(JournalEntry journalEntry)
        {
            Actions.Add(journalEntry);
        }

        /// <summary>
        /// Lists the message IDs in the order the entries were added, keeping duplicates when one
        /// message gave several entries.
        /// </summary>
        public long[] GetMessagesIDs()
            => Actions.Select(k => k.MessageId).ToArray();

        public void SetPump(int id)
            => PumpId = id;

        /// <summary>
        /// When there are no actions, this returns default(DateTime), the smallest date. Every
        /// "last action date &lt;= time" check in the repository therefore passes for an empty
        /// transaction.
        /// </summary>
        public DateTime GetLastActionDate()
            => Actions.LastOrDefault()?.Timestamp ?? new DateTime();
    }
}
