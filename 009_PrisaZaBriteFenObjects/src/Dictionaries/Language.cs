namespace PrisaZa.BriteFen.Objects.Dictionaries
{
    /// <summary>
    /// Language info for system
    /// </summary>
    public class Language : DBObject
    {
        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the culture code.
        /// </summary>
        /// <value>
        /// The culture code.
        /// </value>
        public int CultureCode { get; set; }
    }
}
