namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.Enums
{
    /// <summary>
    /// Enumeration of the collection ordering parterns.
    /// </summary>
    enum OrderPattern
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
