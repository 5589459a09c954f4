namespace PrisaZa.BriteFen.Objects.Dictionaries
{
    /// <summary>
    /// Tag translations for multi-language module
    /// </summary>
    public class TagTranslation : DBObject
    {
        /// <summary>
        /// Gets or sets the element identifier.
        /// </summary>
        /// <value>
        /// The element identifier.
        /// </value>
        public long ElementID { get; set; }

        /// <summary>
        /// Gets or sets the language identifier.
        /// </summary>
        /// <value>
        /// The language identifier.
        /// </value>
        public long LanguageID { get; set; }
    }
}
