namespace PrisaZa.BriteFen.Objects.Reports.Items
{
    /// <summary>
    /// Represents a Quantity (quantity, etc) in the Register Report.
    /// </summary>
    public class ReportQuantityItem : ReportItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportQuantityItem"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The quantity value.</param>
        public ReportQuantityItem(string name, decimal value) : base(name)
        {
            // Decimal so that fractional quantities such as 0.5 fit; read-only after construction.
            Value = value;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override ReportItemType Type => ReportItemType.Quantity;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public decimal Value { get; }
    }
}
