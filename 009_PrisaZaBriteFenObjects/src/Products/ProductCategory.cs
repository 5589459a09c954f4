/*
 * A named product category tied to a brand; ToString prints its ID, name, new flag and brand.
 */
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.BriteFen.Objects.Products
{
    public class ProductCategory : DBObject
    {
        public const string DEFAULT_NAME = "GENERAL";

        public Brand Brand { get; set; }

        public override string ToString()
        {
            return $"[{this.GetType().Name}: ID={this.ID}, Name={this.Name}, IsNew={this.IsNew}, Brand={this.Brand}]";
        }
    }
}
