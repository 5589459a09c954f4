/*
 * A ProductChange subtype for property changes, adding no members of its own.
 */
namespace PrisaZa.BriteFen.Objects.Products
{
    public class ProductPropertyChange : ProductChange
    {
        public ProductPropertyChange() : base()
        {

        }
    }
}
