/*
 * Row shape placing a product at an order position within a transaction on a business day.
 * ParentID is nullable, so a row may have no parent.
 */
namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class ProductItemMergeModel
    {
        public long? ParentID { get; set; }
        public long TransactionID { get; set; }
        public long ProductID { get; set; }
        public short ProductOrder { get; set; }
        public long TransactionProductID { get; set; }
        public int BusinessDayKey { get; set; }
    }
}
