/*
 * Records that a qualifier was attached to a parent item in a transaction and serializes it as an
 * XML Action element. The parent is written under parent_ names and only with descriptive fields.
 * The qualifier gets the plain names and also supplies price and group_id. GroupID follows the
 * qualifier, not the parent. Either item may be null; it then turns into empty strings, a zero
 * price and a group of 0.
 */
using PrisaZa.BriteFen.Objects.Products;
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionQualifierAddedAction : TransactionAction
    {
        public override string Name { get { return "QUALIFIERADDED"; } }

        /// <summary>
        /// The item whose price and group are written and returned by GroupID.
        /// </summary>
        public FlatProductItem Qualifier { get; set; }
        /// <summary>
        /// The item the qualifier applies to. Only its name, PLU, display text and categories are
        /// serialized.
        /// </summary>
        public FlatProductItem Parent { get; set; }

        /// <summary>
        /// Returns the qualifier's group, or 0 when there is no qualifier. The parent's group is
        /// never consulted.
        /// </summary>
        public override int GroupID => Qualifier?.GroupID ?? 0;

        public override XElement AsXml()
        {
            // The parent_ attributes come before the qualifier attributes, but attribute order has
            // no meaning to XML readers that look attributes up by name.
            return new XElement("Action",
                            new XAttribute("name", Name),
                            new XAttribute("count", this.Count),
                            new XAttribute("order", this.Order),
                            new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                            new XAttribute("value", String.Empty),
                            new XAttribute("description", String.Empty),
                            new XAttribute("parent", this.Parent?.Name ?? String.Empty),
                            new XAttribute("parent_plu", this.Parent?.PLU ?? String.Empty),
                            new XAttribute("parent_display_as", this.Parent?.DisplayAs ?? String.Empty),
                            new XAttribute("parent_subcategory", this.Parent?.SubCategory ?? String.Empty),
                            new XAttribute("parent_category", this.Parent?.Category ?? String.Empty),
                            new XAttribute("qualifier", this.Qualifier?.Name ?? String.Empty),
                            new XAttribute("plu", this.Qualifier?.PLU ?? String.Empty),
                            new XAttribute("display_as", this.Qualifier?.DisplayAs ?? String.Empty),
                            new XAttribute("subcategory", this.Qualifier?.SubCategory ?? String.Empty),
                            new XAttribute("category", this.Qualifier?.Category ?? String.Empty),
                            new XAttribute("price", this.Qualifier?.Price ?? Decimal.Zero),
                            new XAttribute("group_id", this.Qualifier?.GroupID ?? 0),
                            new XAttribute("duration", this.Duration)
            );
        }

        public override String ToString()
        {
            // Debug text shows the qualifier and transaction; the parent is not included.
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Qualifier={Qualifier}, Transaction={Transaction}]";
        }
    }
}
