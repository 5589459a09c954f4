/*
 * Records that an ingredient was added to a meal inside a transaction and turns that event into an
 * XML Action element. AsXml writes the attributes every action shares, then five meal fields under
 * meal_ names, then the ingredient's fields under plain names. As a result, plu, price and
 * group_id describe the ingredient, not the meal. A missing Meal or Ingredient gives empty
 * strings, a zero price and a group_id of 0 instead of throwing.
 */
using PrisaZa.BriteFen.Objects.Products;
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionMealIngredientAddedAction : TransactionAction
    {
        public override string Name { get { return "MEALINGREDIENTADDED"; } }

        /// <summary>
        /// Supplies the plain-named attributes plus price and group_id. GroupID is not overridden
        /// here, so the inherited value stands.
        /// </summary>
        public FlatProductItem Ingredient { get; set; }
        /// <summary>
        /// Only name, PLU, display text and both category levels of the meal are written; its price
        /// and group are left out.
        /// </summary>
        public FlatProductItem Meal { get; set; }

        public override XElement AsXml()
        {
            // value and description are always empty for this action. created_on uses the fixed
            // yyyy-MM-dd HH:mm:ss pattern, so a reader can parse every action's timestamp the same
            // way.
            return new XElement("Action",
                            new XAttribute("name", Name),
                            new XAttribute("count", this.Count),
                            new XAttribute("order", this.Order),
                            new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                            new XAttribute("value", String.Empty),
                            new XAttribute("description", String.Empty),
                            new XAttribute("meal", this.Meal?.Name ?? String.Empty),
                            new XAttribute("meal_plu", this.Meal?.PLU ?? String.Empty),
                            new XAttribute("meal_display_as", this.Meal?.DisplayAs ?? String.Empty),
                            new XAttribute("meal_subcategory", this.Meal?.SubCategory ?? String.Empty),
                            new XAttribute("meal_category", this.Meal?.Category ?? String.Empty),
                            new XAttribute("ingradient", this.Ingredient?.Name ?? String.Empty),
                            new XAttribute("plu", this.Ingredient?.PLU ?? String.Empty),
                            new XAttribute("display_as", this.Ingredient?.DisplayAs ?? String.Empty),
                            new XAttribute("subcategory", this.Ingredient?.SubCategory ?? String.Empty),
                            new XAttribute("category", this.Ingredient?.Category ?? String.Empty),
                            new XAttribute("price", this.Ingredient?.Price ?? Decimal.Zero),
                            new XAttribute("group_id", this.Ingredient?.GroupID ?? 0),
                            new XAttribute("duration", this.Duration)
            );
        }

        public override String ToString()
        {
            // The debug text shows the ingredient and the owning transaction along with the
            // inherited bookkeeping fields.
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, Index={Index}, IsParsed={IsParsed}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Ingredient={Ingredient}, Transaction={Transaction}]";
        }
    }
}
