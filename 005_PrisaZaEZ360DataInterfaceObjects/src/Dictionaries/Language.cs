/*
 * Dictionary entry for a language, holding its code, culture code, primary flag and status string.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Dictionaries
{
    public class Language : DictionaryEntity
    {
        public string Code { get; set; }
        public string CultureCode { get; set; }
        public bool IsPrimary { get; set; }
        public string Status { get; set; }
    }
}
