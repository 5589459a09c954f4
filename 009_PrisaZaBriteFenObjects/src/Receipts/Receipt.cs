/*
 * Holds a receipt's text body, a comment and the parsed object it belongs to, with ReportReceipt
 * as a report variant that can be built from an existing receipt.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Objects.Receipts
{
    /// <summary>
    /// Represents a Receipt.
    /// </summary>
    public class Receipt : DBObject
    {
        public IReceiptObject ReceiptObject { get; set; }
        public string Comment { get; set; }

        public string Body { get; set; }

        public Receipt()
        {
            // Body starts as an empty string, so it is not null before any text is assigned.
            Body = string.Empty;
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// Represents a report receipt.
    /// </summary>
    public class ReportReceipt : Receipt
    {
        public ReportReceipt()
        { }

        /// <summary>
        /// Copies Body, ID, IsNew, Name and ReceiptObject; Comment is not copied and stays null in
        /// the new receipt.
        /// </summary>
        public ReportReceipt(Receipt receipt)
        {
            Body = receipt.Body;
            ID = receipt.ID;
            IsNew = receipt.IsNew;
            Name = receipt.Name;
            ReceiptObject = receipt.ReceiptObject;
        }
    }
}
