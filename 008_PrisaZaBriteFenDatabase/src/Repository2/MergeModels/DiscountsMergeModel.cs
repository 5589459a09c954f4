namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    /// <summary>
    /// Row shape for a discount, keyed by category, register model, brand and the
    /// transaction-discount flag. A NULL flag reads as false, as the merge compares it.
    /// </summary>
    public class DiscountsMergeModel
    {
        public long DiscountCategoryID { get; set; }
        public long RegisterModelID { get; set; }
        public long BrandID { get; set; }
        public bool IsTransactionDiscount { get; set; }
        public long DiscountID { get; set; }
        public string Name { get; set; }
    }
}
