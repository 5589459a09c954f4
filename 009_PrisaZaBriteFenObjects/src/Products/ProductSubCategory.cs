/*
 * A named product sub category linked to its parent category, which Product reads to derive its
 * own Category.
 */
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.BriteFen.Objects.Products
{
    public class ProductSubCategory : DBObject
    {
        public const string DEFAULT_NAME = "GENERAL";

        public ProductCategory Category { get; set; }

        public override string ToString()
        {
            return $"[{this.GetType().Name}: ID={this.ID}, Name={this.Name}, IsNew={this.IsNew}, Category={this.Category}]";
        }
    }
}
