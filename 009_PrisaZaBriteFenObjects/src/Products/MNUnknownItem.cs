using System;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Products
{
    /// <summary>
    /// A line the till printed that matches no known product: only its text, and the amount and
    /// quantity where the till gave them.
    /// </summary>
    public class MNUnknownItem : DBObject, ICloneable<MNUnknownItem>
    {
        public Transaction Transaction { get; set; }

        public decimal? Amount { get; set; }

        public decimal? Quantity { get; set; }

        public MNUnknownItem Clone(Transaction transaction)
        {
            return new MNUnknownItem
            {
                ID = ID,
                Name = Name,
                DisplayAs = DisplayAs,
                IsNew = IsNew,
                Amount = Amount,
                Quantity = Quantity,
                Transaction = transaction ?? Transaction
            };
        }

        /// <summary>
        /// Amount and quantity become negative, as for a product line; a missing value stays missing.
        /// </summary>
        public MNUnknownItem CloneNegative(Transaction transaction)
        {
            return new MNUnknownItem
            {
                ID = ID,
                Name = Name,
                DisplayAs = DisplayAs,
                IsNew = IsNew,
                Amount = Amount.HasValue ? decimal.MinusOne * Math.Abs(Amount.Value) : (decimal?)null,
                Quantity = Quantity.HasValue ? decimal.MinusOne * Math.Abs(Quantity.Value) : (decimal?)null,
                Transaction = transaction
            };
        }
    }
}
