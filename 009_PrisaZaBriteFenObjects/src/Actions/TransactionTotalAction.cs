/*
 * Records the transaction total as a TOTAL action, carrying the decimal Total in the value
 * attribute.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionTotalAction : TransactionAction
	{
		#region Properties
		public override string Name { get { return "TOTAL"; } }

		public decimal Total { get; set; }

		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// Total goes through XAttribute's decimal conversion, which keeps its scale, so 10.50m
			// is written as "10.50". A null Duration becomes 0.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", Total),
				new XAttribute("description", string.Empty),
				new XAttribute("duration", Duration ?? 0));
		}

		public override string ToString()
		{
			// In this text the Total is labelled SubTotal.
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, SubTotal={Total}, Transaction={Transaction}]";
		}
		#endregion
	}
}
