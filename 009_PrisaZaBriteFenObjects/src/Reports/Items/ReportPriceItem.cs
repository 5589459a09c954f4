namespace PrisaZa.BriteFen.Objects.Reports.Items
{
    /// <summary>
    /// Represents a PriceValue (Value, DevValue) in the Register Report.
    /// </summary>
    public class ReportPriceItem : ReportItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportPriceItem"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The price value.</param>
        public ReportPriceItem(string name, decimal value) : base(name)
        {
            // Stored as given, read-only, and not checked for sign or range.
            Value = value;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override ReportItemType Type => ReportItemType.Price;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public decimal Value { get;  }
    }
}
