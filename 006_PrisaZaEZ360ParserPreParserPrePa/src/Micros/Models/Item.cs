/*
 * Holds one check line item as strings and renders it as an Item element whose fields are all
 * attributes; Check.ConvertIntoXml nests these elements under Items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
	public class Item
	{
		#region Properties

		public string Seq { get; set; }
		public string Type { get; set; }
		public string VoidFlag { get; set; }
		public string ErrorCorrect { get; set; }
		public string RecordType { get; set; }
		public string Count { get; set; }
		public string IsPayment { get; set; }
		public string IsDiscount { get; set; }
		public string Name { get; set; }
		public string Price { get; set; }
		public string SubCategory { get; set; }
		public string Category { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Name, Category and SubCategory lose trailing whitespace. Every property must be non-null
		/// here, because TrimEnd on null throws NullReferenceException and XAttribute throws
		/// ArgumentNullException for a null value.
		/// </summary>
		public XElement ConvertIntoXml()
		{
			var item = new XElement("Item");
			var attributes = new List<XAttribute>
			{
				new XAttribute("Name", Name.TrimEnd()),
				new XAttribute("Price", Price),
				new XAttribute("Count", Count),
				new XAttribute("Category", Category.TrimEnd()),
				new XAttribute("SubCategory", SubCategory.TrimEnd()),
				new XAttribute("IsPayment", IsPayment),
				new XAttribute("IsDiscount", IsDiscount),
				new XAttribute("VoidFlag", VoidFlag),
				new XAttribute("RecordType", RecordType),
				new XAttribute("Type", Type),
				new XAttribute("Seq", Seq),
				new XAttribute("ErrorCorrect", ErrorCorrect)
			};
			item.Add(attributes);

			return item;
		}

		#endregion
	}
}
