namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    /// <summary>
    /// Row shape matching a product by PLU text within a subcategory, register model, brand and
    /// meal-set and modifier flags. A NULL flag reads as false, as the merge compares it.
    /// </summary>
    public class ProductsMergeModel
    {
        public string PLU { get; set; }
        public long SubcategoryID { get; set; }
        public long RegisterModelID { get; set; }
        public long BrandID { get; set; }
        public bool IsMealSet { get; set; }
        public bool IsModifier { get; set; }
        public long ProductID { get; set; }
    }
}
