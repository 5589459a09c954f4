namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    /// <summary>
    /// Row shape matching a product by PLU text within a subcategory, register model and brand.
    /// </summary>
    public class ProductsMergeModel
    {
        public string PLU { get; set; }
        public long SubcategoryID { get; set; }
        public long RegisterModelID { get; set; }
        public long BrandID { get; set; }
        public long ProductID { get; set; }
    }
}
