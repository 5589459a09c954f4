/*
 * An object with an ID and business day and time keys, linked to a Receipt.
 */
namespace PrisaZa.BriteFen.Objects.Receipts
{
    public interface IReceiptObject
    {
        long ID { get; set; }
        int BusinessDayKey { get; set; }
        short BusinessTimeKey { get; set; }
        Receipt Receipt { get; set; }
    }
}
