/*
 * Holds the fields of one journal line as a plain, mutable record with no validation or parsing of
 * its own. ProtoTransaction builds these through its AddEntry overloads and keeps them in its
 * Actions list. ProtoTransaction reads back only MessageId and Timestamp, to list message ids and
 * to find the date of the last action.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities
{
    public class JournalEntry
    {
        #region Properties
        /// <summary>
        /// ProtoTransaction.GetMessagesIDs collects this value from each entry, in the order the
        /// entries were added.
        /// </summary>
        public long MessageId { get; set; }
        public DateTime BusinessDate { get; set; }
        public DateTime TransactionDate { get; set; }
        /// <summary>
        /// Kept as raw text next to TransactionDate, and never converted or combined with the date
        /// here.
        /// </summary>
        public string TransactionTime { get; set; }
        public int FunctionNumber { get; set; }
        public string FunctionName { get; set; }
        public int DeviceNumber { get; set; }
        public string DeviceName { get; set; }
        public int UserNumber { get; set; }
        public string UserName { get; set; }
        public int CheckNumber { get; set; }
        public int TableNumber { get; set; }
        public int ItemNumber { get; set; }
        public string ItemName { get; set; }
        public decimal ItemQuantity { get; set; }
        public decimal ItemPrice { get; set; }
        public string SubFunction { get; set; }
        public int DeletionReason { get; set; }
        public string DeletionReasonText { get; set; }
        public int PaymentType { get; set; }
        public string PaymentName { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountTendered { get; set; }
        public decimal CheckTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal IssueAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public string BumpTime { get; set; }
        public int EmployeeNumber { get; set; }
        public string EmployeeName { get; set; }
        public string Memo { get; set; }
        public string CardType { get; set; }
        /// <summary>
        /// ProtoTransaction.GetLastActionDate returns this value from the most recently added
        /// entry.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public DateTime Utc { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every property at its default (numbers 0, strings null, dates DateTime.MinValue),
        /// so callers can fill it with an object initializer.
        /// </summary>
        public JournalEntry()
        {
        }
        /// <summary>
        /// The parameter order differs from the property order: userNumber comes before deviceName,
        /// and deviceName comes before deviceNumber. Many neighbouring parameters share a type (int
        /// or string), so a positional call in the wrong order still compiles but fills the wrong
        /// fields.
        /// </summary>
        public JournalEntry(long messageId, DateTime businessDate, DateTime transactionDate, string transactionTime, int functionNumber, string functionName, int userNumber, string userName, int checkNumber, int tableNumber, string deviceName, int deviceNumber, int itemNumber, string itemName, decimal itemQuantity, decimal itemPrice, string subFunction, int deletionReason, string deletionReasonText, int paymentType, string paymentName, decimal amount, decimal amountTendered, decimal checkTotal, decimal taxTotal, decimal issueAmount, decimal discountAmount, string bumpTime, int employeeNumber, string employeeName, string memo, string cardType, DateTime timestamp, DateTime utc)
        {
            MessageId = messageId;
            BusinessDate = businessDate;
            TransactionDate = transactionDate;
            TransactionTime = transactionTime;
            FunctionNumber = functionNumber;
            FunctionName = functionName;
            UserNumber = userNumber;
            UserName = userName;
            CheckNumber = checkNumber;
            TableNumber = tableNumber;
            DeviceName = deviceName;
            DeviceNumber = deviceNumber;
            ItemNumber = itemNumber;
            ItemName = itemName;
            ItemQuantity = itemQuantity;
            ItemPrice = itemPrice;
            SubFunction = subFunction;
            DeletionReason = deletionReason;
            DeletionReasonText = deletionReasonText;
            PaymentType = paymentType;
            PaymentName = paymentName;
            Amount = amount;
            AmountTendered = amountTendered;
            CheckTotal = checkTotal;
            TaxTotal = taxTotal;
            IssueAmount = issueAmount;
            DiscountAmount = discountAmount;
            BumpTime = bumpTime;
            EmployeeNumber = employeeNumber;
            EmployeeName = employeeName;
            Memo = memo;
            CardType = cardType;
            Timestamp = timestamp;
            Utc = utc;
        }
        #endregion
    }
}
