namespace PrisaZa.BriteFen.Objects.Reports.Items
{
    /// <summary>
    /// Represents an ReportAmountItem.
    /// </summary>
    public class ReportAmountItem : ReportItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportAmountItem"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="quantity">The amount.</param>
        /// <param name="price">The amount price.</param>
        public ReportAmountItem(string name, decimal quantity, decimal price) : base(name)
        {
            // Quantity and price are stored separately; no total is worked out here, so 2 at 1.50
            // stays as 2 and 1.50.
            Quantity = quantity;
            // Both values are read-only once set and are not checked for sign or zero.
            Price = price;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override ReportItemType Type => ReportItemType.Amount;

        /// <summary>
        /// Gets the Quantity or Amount.
        /// </summary>
        /// <value>The value.</value>
        public decimal Quantity { get; }

        /// <summary>
        /// Gets the Price.
        /// </summary>
        /// <value>The value.</value>
        public decimal Price { get; }
    }
}
