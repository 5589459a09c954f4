/*
 * Extends IParserObject with its own ID, a raw data ID and the raw data text.
 */
namespace PrisaZa.BriteFen.Objects.Transactions
{
    public interface IPreParserObject : IParserObject
    {
        long ID { get; set; }
        long RawDataID { get; set; }
        string RawData { get; set; }
    }
}
