/*
 * Dictionary entry for a currency, holding its code, display symbol, primary flag and status
 * string.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Dictionaries
{
    public class Currency : DictionaryEntity
    {
        public string Code { get; set; }
        public string Symbol { get; set; }
        public bool IsPrimary { get; set; }
        public string Status { get; set; }
    }
}
