namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri
{
    /// <summary>
    /// Enumeration of the collection ordering parterns.
    /// </summary>
    public enum OrderPattern
    {
        /// <summary>
        /// The collection items are ordered by date in ascending order.
        /// </summary>
        ASCENDING,

        /// <summary>
        /// The collection items are ordered by date in descending order.
        /// </summary>
        DESCENDING
    }
}
