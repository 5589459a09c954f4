/*
 * Row shape mapping a subcategory ID and name to its category.
 */
namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class ProductSubcategoryMergeModel
    {
        public long CategoryID { get; set; }
        public long SubcategoryID { get; set; }
        public string Name { get; set; }
    }
}
