/*
 * Records a discount applied to a product as a PRODUCTDISCOUNTADDED action. It holds both a
 * FlatProductItem and a FlatDiscountItem and writes both into one Action element.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Discounts;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionProductDiscountAddedAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "PRODUCTDISCOUNTADDED"; }
		}

		public FlatProductItem Product { get; set; }

		public FlatDiscountItem Discount { get; set; }
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			
			// Product fields take a product_ prefix, while discount fields keep the bare names
			// display_as and category. XElement rejects two attributes with the same name, so the
			// prefix has to stay. Either item may be null, and its attributes then fall back to
			// empty strings or 0.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", string.Empty),
				new XAttribute("description", string.Empty),
				new XAttribute("product", Product?.Name ?? string.Empty),
				new XAttribute("product_plu", Product?.PLU ?? string.Empty),
				new XAttribute("product_display_as", Product?.DisplayAs ?? string.Empty),
				new XAttribute("product_subcategory", Product?.SubCategory ?? string.Empty),
				new XAttribute("product_category", Product?.Category ?? string.Empty),
				new XAttribute("discount", Discount?.Name ?? string.Empty),
				new XAttribute("display_as", Discount?.DisplayAs ?? string.Empty),
				new XAttribute("category", Discount?.Category ?? string.Empty),
				new XAttribute("amount", Discount?.Amount ?? 0),
				new XAttribute("quantity", Discount?.Quantity ?? 0),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			// Shows only the Discount; the Product and the owning Transaction are left out.
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, CreatedOn={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Discount={Discount}]";
		}
		#endregion
	}
}
