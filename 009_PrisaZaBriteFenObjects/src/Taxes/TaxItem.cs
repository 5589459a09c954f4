/*
 * One tax amount within a transaction, pointing at a shared Tax object. Both clone methods copy
 * the item for another transaction; the second also flips the sign of Amount.
 */
namespace PrisaZa.BriteFen.Objects.Taxes
{
    using PrisaZa.BriteFen.Objects.Transactions;

    public class TaxItem : DBObject, ICloneable<TaxItem>
    {
        /// <summary>
        /// Overrides only the getter, so reading Name, and reading DisplayAs while it is unset,
        /// needs Tax to be non-null. The inherited setter still writes the hidden field, which this
        /// getter never returns.
        /// </summary>
        public override string Name => Tax.Name;

        #region Implement Properties

        public Transaction Transaction { get; set; }
        public int Order { get; set; }
        public Tax Tax { get; set; }
        public decimal Amount { get; set; }

        public TaxItem Clone(Transaction t) 
            => new TaxItem() 
            {
                ID = ID,
                IsNew = IsNew,
                Order = Order,
                Amount = Amount,
                Transaction = t,
                Tax = Tax,
            };

        /// <summary>
        /// Same copy as Clone except that Amount is negated: 12.50 becomes -12.50. The Tax object
        /// is shared, not copied.
        /// </summary>
        public TaxItem CloneNegative(Transaction t) 
            => new TaxItem()
            {
                ID = ID,
                IsNew = IsNew,
                Order = Order,
                Amount = -1 * Amount,
                Transaction = t,
                Tax = Tax,
            };
        #endregion

        public override string ToString()
        {
            return $"[{GetType().Name}: Amount={Amount}, Order={Order}, Tax={Tax}]";
        }
    }
}
