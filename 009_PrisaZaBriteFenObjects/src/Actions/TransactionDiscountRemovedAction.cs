/*
 * Records removal of a discount as a DELETE_PROMO action, copying the fields of the attached
 * FlatDiscountItem into the XML.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Discounts;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionDiscountRemovedAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "DELETE_PROMO"; }
		}

		public FlatDiscountItem Discount { get; set; }

		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// When Discount is null, each discount attribute falls back to an empty string or 0,
			// so the element keeps the same set of attributes. The value and description
			// attributes are always written empty.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", string.Empty),
				new XAttribute("description", string.Empty),
				new XAttribute("discount", Discount?.Name ?? string.Empty),
				new XAttribute("display_as", Discount?.DisplayAs ?? string.Empty),
				new XAttribute("category", Discount?.Category ?? string.Empty),
				new XAttribute("amount", Discount?.Amount ?? 0),
				new XAttribute("quantity", Discount?.Quantity ?? 0),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			// Lists the Discount but, unlike most actions here, leaves out the owning Transaction.
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Discount={Discount}]";
		}
		#endregion
	}
}
