/*
 * A product change inside a meal, where Meal is the parent of the From item. When From has no
 * parent, Meal is null and ToString throws.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Products
{
    public class MealIngredientChange : ProductChange
    {
        public ProductItem Meal
        {
            get { return From.Parent; }
        }

        public override string ToString()
        {
            return $"[{GetType().Name}: ({Order}) Meal={Meal.Name}, From={From.Name}, To={To.Name}]";
        }
    }
}
