namespace PrisaZa.BriteFen.Objects.Dictionaries
{
    /// <summary>
    /// class for convert a DataTable to a dictionary with tag, translation
    /// </summary>
    public class BasicDictionary
    {
        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>
        /// The tag.
        /// </value>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets the translation.
        /// </summary>
        /// <value>
        /// The translation.
        /// </value>
        public string Translation { get; set; }
    }
}
