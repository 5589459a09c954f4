/*
 * Records that a qualifier was taken off a parent item in a transaction and writes it as an XML
 * Action element. The layout matches the qualifier-added action: the parent goes under parent_
 * names without price or group, and the qualifier goes under plain names with price and group_id.
 * GroupID comes from the qualifier. Null items serialize as empty text and zeros.
 */
using PrisaZa.BriteFen.Objects.Products;
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionQualifierRemovedAction : TransactionAction
    {
        public override string Name { get { return "QUALIFIERREMOVED"; } }

        /// <summary>
        /// Supplies price, group_id and GroupID for this action.
        /// </summary>
        public FlatProductItem Qualifier { get; set; }
        /// <summary>
        /// Written only as descriptive parent_ attributes.
        /// </summary>
        public FlatProductItem Parent { get; set; }

        /// <summary>
        /// Returns 0 when Qualifier is null; otherwise it returns the qualifier's group, which
        /// matches the group_id attribute.
        /// </summary>
        public override int GroupID => Qualifier?.GroupID ?? 0;

        public override XElement AsXml()
        {
            // value and description stay empty, because all of the event's detail is in the item
            // attributes.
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
            // Debug text shows the qualifier and the transaction only.
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Qualifier={Qualifier}, Transaction={Transaction}]";
        }
    }
}
