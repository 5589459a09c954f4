/*
 * Records that an ingredient was taken off a meal inside a transaction and writes it as an XML
 * Action element. The layout is the same as the ingredient-added action: first the shared
 * attributes, then meal fields under meal_ names, then the ingredient's fields under plain names.
 * Any consumer can therefore read both events with one parser and tell them apart only by the name
 * attribute. A null Meal or Ingredient turns into empty strings, a price of 0 and a group_id of 0.
 */
using PrisaZa.BriteFen.Objects.Products;
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionMealIngredientRemovedAction : TransactionAction
    {
        public override string Name { get { return "MEALINGREDIENTREMOVED"; } }

        /// <summary>
        /// Supplies plu, price and group_id in the XML. GroupID is not overridden, so the base
        /// class value applies.
        /// </summary>
        public FlatProductItem Ingredient { get; set; }
        /// <summary>
        /// Only descriptive fields of the meal are written (name, PLU, display text, categories);
        /// it adds no price or group.
        /// </summary>
        public FlatProductItem Meal { get; set; }

        public override XElement AsXml()
        {
            // value and description are always empty, because the item fields carry everything
            // specific to this event.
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
            // Debug text shows Ingredient and Transaction along with the inherited bookkeeping
            // fields.
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, Index={Index}, IsParsed={IsParsed}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Ingredient={Ingredient}, Transaction={Transaction}]";
        }
    }
}
