/*
 * Marks the start of a transaction as a BEGIN action. Its XML element holds only name, order,
 * timestamp, an empty description and duration, with no count or value.
 */
namespace PrisaZa.BriteFen.Objects.Actions {
	using System;
	using System.Linq;
	using System.Xml.Linq;
	using PrisaZa.BriteFen.Objects.Transactions;

	public class TransactionBeginAction : TransactionAction {

		public override string Name
		{
			get { return "BEGIN"; }
		}

		/// <summary>
		/// created_on drops sub-second precision and time zone, so two actions in the same second
		/// serialize alike apart from order.
		/// </summary>
		public override XElement AsXml() {
			return new XElement("Action",
									 new XAttribute("name", Name),
									 new XAttribute("order", this.Order),
									 new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
									 new XAttribute("description", ""),
									 new XAttribute("duration", this.Duration));
		}

		public override string ToString() {
			return $"[{GetType().Name}: Name={Name}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Transaction={Transaction}]";
		}
	}
}
