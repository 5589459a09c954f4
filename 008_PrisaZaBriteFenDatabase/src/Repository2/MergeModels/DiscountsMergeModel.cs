namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    /// <summary>
    /// Row shape for a discount, keyed by category, register model and brand.
    /// </summary>
    public class DiscountsMergeModel
    {
        public long DiscountCategoryID { get; set; }
        public long RegisterModelID { get; set; }
        public long BrandID { get; set; }
        public long DiscountID { get; set; }
        public string Name { get; set; }
    }
}
