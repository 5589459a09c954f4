namespace PrisaZa.BriteFen.Objects.Reports.Items
{
    /// <summary>
    /// Represents a Header ReportItem within a Register Report.
    /// </summary>
    public class Header : ReportItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Header"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public Header(string name) : base(name)
        {
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public override ReportItemType Type => ReportItemType.Header;
    }
}
