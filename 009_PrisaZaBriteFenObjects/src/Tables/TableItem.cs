/*
 * Links a Transaction to a Table with a transfer date and an order number; it adds no behaviour of
 * its own.
 */
namespace PrisaZa.BriteFen.Objects.Tables
{
    using PrisaZa.BriteFen.Objects.Transactions;
    using System;

    public class TableItem : DBObject
    {
        #region Implement Properties

        public Transaction Transaction { get; set; }
        public DateTime TransferDate { get; set; }
        public int TransferOrder { get; set; }
        public Table Table { get; set; }

        #endregion
    }
}
