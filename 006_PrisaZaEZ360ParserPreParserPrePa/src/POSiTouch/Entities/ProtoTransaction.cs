/*
 * Gathers the journal entries of one transaction while it is being assembled. The transaction is
 * identified by an id, register, employee and start message. The AddEntry overloads append entries
 * to Actions in call order. GetMessagesIDs and GetLastActionDate read that list back. Callers set
 * the type, the state flags and the linked transaction ids after construction.
 */
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities
{
    public class ProtoTransaction
    {
        #region Properties
        /// <summary>
        /// Id, RegisterId, EmployeeId, StartTime and StartMessage have no setter, so the
        /// constructor fixes them for the object's life.
        /// </summary>
        public int Id { get; }
        public MessageType Type { get; set; }
        public int RegisterId { get; }
        public int EmployeeId { get; }

        /// <summary>
        /// Starts at 0, while LastTransactionId starts equal to Id. Both change only through their
        /// setters.
        /// </summary>
        public int OriginalTransactionId { get; set; }
        public int LastTransactionId { get; set; }

        public bool IsSuspended { get; set; }
        public bool IsResumed { get; set; }
        public bool IsRefund { get; set; }
        public bool IsWeird { get; set; }

        public DateTime StartTime { get; }
        public Message StartMessage { get; }

        /// <summary>
        /// The list reference never changes, but its contents do. Callers can add to it directly as
        /// well as through AddEntry.
        /// </summary>
        public List<JournalEntry> Actions { get; }
        public int AgeFactor { get; set; }
        #endregion

        #region Constructor
        public ProtoTransaction(int id, MessageType type, int registerId, int employeeId, DateTime startTime, Message startMessage)
        {
            Id = id;
            Type = type;
            RegisterId = registerId;
            EmployeeId = employeeId;

            StartTime = startTime; // we store start time, but ignore end time
            StartMessage = startMessage;

            Actions = new List<JournalEntry>();

            IsSuspended = false;
            IsResumed = false;
            IsRefund = false;
            IsWeird = false;

            OriginalTransactionId = 0;
            LastTransactionId = id;

            AgeFactor = 0;
        }
        #endregion

        #region Methodes Add and Get
        /// <summary>
        /// Passes its arguments straight to the JournalEntry constructor in the same order, so the
        /// deviceName-before-deviceNumber order applies here too. The new entry goes at the end of
        /// Actions.
        /// </summary>
        public void AddEntry(long messageId, DateTime businessDate, DateTime transactionDate, string transactionTime, int functionNumber, string functionName, int userNumber, string userName, int checkNumber, int tableNumber, string deviceName, int deviceNumber, int itemNumber, string itemName, decimal itemQuantity, decimal itemPrice, string subFunction, int deletionReason, string deletionReasonText, int paymentType, string paymentName, decimal amount, decimal amountTendered, decimal checkTotal, decimal taxTotal, decimal issueAmount, decimal discountAmount, string bumpTime, int employeeNumber, string employeeName, string memo, string cardType, DateTime timestamp, DateTime utc)
        {
            Actions.Add(new JournalEntry(messageId, businessDate, transactionDate, transactionTime, functionNumber, functionName, userNumber, userName, checkNumber, tableNumber, deviceName, deviceNumber, itemNumber, itemName, itemQuantity, itemPrice, subFunction, deletionReason, deletionReasonText, paymentType, paymentName, amount, amountTendered, checkTotal, taxTotal, issueAmount, discountAmount, bumpTime, employeeNumber, employeeName, memo, cardType, timestamp, utc));
        }
        /// <summary>
        /// Stores the given instance itself. A null entry is accepted, and GetMessagesIDs then
        /// throws NullReferenceException when it reaches it.
        /// </summary>
        public void AddEntry(JournalEntry journalEntry)
        {
            Actions.Add(journalEntry);
        }
        public long[] GetMessagesIDs()
        {
            // Returns a new array on each call, in insertion order, with duplicates kept. When
            // there are no actions it returns an empty array.
            return Actions.Select(k => k.MessageId).ToArray();
        }
        public DateTime GetLastActionDate()
        {
            // Uses the entry added last, not the latest Timestamp. For example, entries added with
            // 10:05 and then 10:02 return 10:02. With no actions, or with a null last entry, it
            // returns DateTime.MinValue.
            return Actions.LastOrDefault()?.Timestamp ?? new DateTime();
        }
        #endregion
    }
}
