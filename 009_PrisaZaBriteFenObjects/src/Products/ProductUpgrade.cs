/*
 * A ProductChange subtype for upgrades, adding no members of its own.
 */
namespace PrisaZa.BriteFen.Objects.Products
{
    public class ProductUpgrade : ProductChange
    {
        public ProductUpgrade() : base()
        {

        }
    }
}
