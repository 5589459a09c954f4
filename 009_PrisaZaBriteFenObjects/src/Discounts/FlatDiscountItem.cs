using System;

namespace PrisaZa.BriteFen.Objects.Discounts
{
    /// <summary>
    /// Object that represent simplified discount for transactions totals
    /// </summary>
    public class FlatDiscountItem
    {
        /// <summary>
        /// Discount quantity. Amount is multiplied by quantity
        /// </summary>
        public decimal Quantity { get; set; } = decimal.One;

        /// <summary>
        /// Quantity starts at 1 when no discount item is supplied.
        /// </summary>
        public FlatDiscountItem()
        {
        }

        /// <summary>
        /// Discount item constructor. Fills all properties by <paramref name="discountItem"/> object
        /// </summary>
        /// <param name="discountItem">Discount item sample</param>
        public FlatDiscountItem(DiscountItem discountItem)
        {
            // Values are copied from the referenced Discount, so a null Discount or Category
            // throws NullReferenceException. Quantity replaces the default of 1 with the item's
            // own value, which may be 0.
            this.Name = discountItem.Discount.Name;
            this.DisplayAs = discountItem.Discount.DisplayAs;
            this.Category = discountItem.Discount.Category.Name;
            this.Amount = discountItem.Amount;
            this.Quantity = discountItem.Quantity;
        }

        /// <summary>
        /// Discount name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Discount display name
        /// </summary>
        public string DisplayAs { get; set; }

        /// <summary>
        /// Discount category name
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Amount of discount
        /// </summary>
        public decimal Amount { get; set; }

        #region Object Overrides

        /// <summary>
        /// Returns a <see cref="string" /> that represents the current <see cref="object" />.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents the current <see cref="object" />.
        /// </returns>
        public override string ToString()
        {
            return string.Format("[{0}: Name={1}, DisplayAs={2}, Category={3}, Amount={4}, Quantity={5}]",
                GetType().Name, this.Name, this.DisplayAs, this.Category, this.Amount, this.Quantity);
        }

        #endregion // Object Overrides
    }
}
