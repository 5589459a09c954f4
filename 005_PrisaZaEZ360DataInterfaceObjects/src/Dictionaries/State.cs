/*
 * Dictionary entry for a state, holding its string code and its country's ID.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Dictionaries
{
    public class State : DictionaryEntity
    {
        public long CountryID { get; set; }
        public string Code { get; set; }
    }
}
