namespace PrisaZa.BriteFen.Objects.Reports
{
    /// <summary>
    /// Represents a ReportItem. A "Report" is a composition of ReportItems.
    /// </summary>
    public abstract class ReportItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportItem"/> class.
        /// </summary>
        /// <param name="Name">The name.</param>
        public ReportItem(string Name)
        {
            // The name is set only here; it has no setter, so an item cannot be renamed after
            // construction.
            this.Name = Name;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public abstract ReportItemType Type { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get;  }
    }
}
