/*
 * Dictionary entry for a data center; it adds nothing to its base type.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Dictionaries
{
    public class DataCenter : DictionaryEntity
    {
    }
}
