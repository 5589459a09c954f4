/*
 * Row shape mapping a product category ID to its brand and name.
 */
namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class ProductCategoryMergeModel
    {
        public long BrandID { get; set; }
        public string Name { get; set; }
        public long CategoryID { get; set; }
    }
}
