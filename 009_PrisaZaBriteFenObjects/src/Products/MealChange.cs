/*
 * A ProductChange subtype for meal changes, adding no members of its own.
 */
namespace PrisaZa.BriteFen.Objects.Products
{
    public class MealChange : ProductChange
    {
        public MealChange() : base()
        {

        }
    }
}
