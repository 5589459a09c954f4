/*
 * Dictionary entry for a time zone, holding a code, an integer Utc value and a path.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Dictionaries
{
    public class Timezone : DictionaryEntity
    {
        public string Code { get; set; }
        public int Utc { get; set; }
        public string Path { get; set; }
    }
}
