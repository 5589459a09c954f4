/*
 * Records that a flat discount was applied to a transaction as a DISCOUNTADDED action. The
 * discount's name, display label, category, amount and quantity are copied into attributes of its
 * Action XML element.
 */
using PrisaZa.BriteFen.Objects.Discounts;
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Products;

namespace PrisaZa.BriteFen.Objects.Actions {
	public class TransactionDiscountAddedAction : TransactionAction {
		
		public override string Name
		{
			get { return "DISCOUNTADDED"; }
		}

		/// <summary>
		/// This may be null. AsXml then writes empty strings for the text attributes and 0 for
		/// amount and quantity.
		/// </summary>
		public FlatDiscountItem Discount { get; set; }

		/// <summary>
		/// value and description are always written empty, because the discount data travels in its
		/// own attributes. A discount with Amount 2.50 and Quantity 1 yields amount="2.50"
		/// quantity="1".
		/// </summary>
		public override XElement AsXml() {
			return new XElement("Action", 
			                    new XAttribute("name", Name),
			                    new XAttribute("count", Count),
			                    new XAttribute("order", Order),
			                    new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
			                    new XAttribute("value", ""),
			                    new XAttribute("description", ""),
			                    new XAttribute("discount", Discount?.Name ?? String.Empty),
			                    new XAttribute("display_as", Discount?.DisplayAs ?? String.Empty),
			                    new XAttribute("category", Discount?.Category ?? String.Empty),
			                    new XAttribute("amount", Discount?.Amount ?? 0),
			                    new XAttribute("quantity", Discount?.Quantity ?? 0),
			                    new XAttribute("duration", Duration));
		}

		public override string ToString() {
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Discount={Discount}]";
		}
	}
}
