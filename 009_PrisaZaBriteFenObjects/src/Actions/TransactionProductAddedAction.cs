/*
 * Records that a product was added to a transaction and serializes it as an XML Action element.
 * The product's name, PLU, display text, categories, price and group go into plain-named
 * attributes next to the shared ones. GroupID is overridden so the action reports the product's
 * group. A null Product gives empty strings and zeros instead of an exception.
 */
using PrisaZa.BriteFen.Objects.Products;
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionProductAddedAction : TransactionAction
    {
        public override string Name { get { return "PRODUCTADDED"; } }

        public FlatProductItem Product { get; set; }

        /// <summary>
        /// Returns the product's group, or 0 when no product is set. For example, a product with
        /// GroupID 3 makes the action report 3.
        /// </summary>
        public override int GroupID => Product?.GroupID ?? 0;

        public override XElement AsXml()
        {
            // Null-conditional access on every product field lets an action that has no product
            // still produce a complete element.
            return new XElement("Action",
                            new XAttribute("name", Name),
                            new XAttribute("count", this.Count),
                            new XAttribute("order", this.Order),
                            new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                            new XAttribute("value", String.Empty),
                            new XAttribute("description", String.Empty),
                            new XAttribute("product", this.Product?.Name ?? String.Empty),
                            new XAttribute("plu", this.Product?.PLU ?? String.Empty),
                            new XAttribute("display_as", this.Product?.DisplayAs ?? String.Empty),
                            new XAttribute("subcategory", this.Product?.SubCategory ?? String.Empty),
                            new XAttribute("category", this.Product?.Category ?? String.Empty),
                            new XAttribute("price", this.Product?.Price ?? Decimal.Zero),
                            new XAttribute("group_id", this.Product?.GroupID ?? 0),
                            new XAttribute("duration", this.Duration)
            );
        }

        public override String ToString()
        {
            // Debug text lists the product and the owning transaction.
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, Index={Index}, IsParsed={IsParsed}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Product={Product}, Transaction={Transaction}]";
        }
    }
}
