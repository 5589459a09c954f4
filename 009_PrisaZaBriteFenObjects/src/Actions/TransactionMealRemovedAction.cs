/*
 * Records that a whole meal was removed from a transaction and serializes it as an XML Action
 * element. Unlike the ingredient actions, the meal's fields use the plain attribute names (plu,
 * price, group_id). It also overrides GroupID so that the action reports the meal's group. A
 * missing Meal still serializes, with empty text, a zero price and a group of 0.
 */
using PrisaZa.BriteFen.Objects.Products;
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionMealRemovedAction : TransactionAction
    {
        public override string Name { get { return "MEALREMOVED"; } }

        public FlatProductItem Meal { get; set; }

        /// <summary>
        /// Ties the action's group to the meal. For a meal with GroupID 7 this returns 7; with no
        /// meal it returns 0.
        /// </summary>
        public override int GroupID => Meal?.GroupID ?? 0;

        public override XElement AsXml()
        {
            // group_id here and the GroupID property read the same source, so the XML and the
            // in-memory value agree.
            return new XElement("Action",
                            new XAttribute("name", Name),
                            new XAttribute("count", this.Count),
                            new XAttribute("order", this.Order),
                            new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                            new XAttribute("value", String.Empty),
                            new XAttribute("description", String.Empty),
                            new XAttribute("meal", this.Meal?.Name ?? String.Empty),
                            new XAttribute("plu", this.Meal?.PLU ?? String.Empty),
                            new XAttribute("display_as", this.Meal?.DisplayAs ?? String.Empty),
                            new XAttribute("subcategory", this.Meal?.SubCategory ?? String.Empty),
                            new XAttribute("category", this.Meal?.Category ?? String.Empty),
                            new XAttribute("price", this.Meal?.Price ?? Decimal.Zero),
                            new XAttribute("group_id", this.Meal?.GroupID ?? 0),
                            new XAttribute("duration", this.Duration)
            );
        }

        public override String ToString()
        {
            // Debug text includes the Meal and the owning Transaction.
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, Index={Index}, IsParsed={IsParsed}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Meal={Meal}, Transaction={Transaction}]";
        }
    }
}
