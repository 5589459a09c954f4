/*
 * Dictionary entry that adds a string code to each country.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Dictionaries
{
    public class Country : DictionaryEntity
    {
        public string Code { get; set; }
    }
}
