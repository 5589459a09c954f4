/*
 * Records a NO_SALE action, which adds nothing to the shared fields.
 */
using System;
using System.Xml.Linq;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionNoSaleAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "NO_SALE"; }
		}
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// Writes only name, count, order, created_on and duration. Duration goes straight to
			// XAttribute, which does not accept null.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Transaction={Transaction}]";
		}
		#endregion
	}
}
