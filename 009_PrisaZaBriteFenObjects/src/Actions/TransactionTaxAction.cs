/*
 * Records a tax step of a transaction as a TAX action holding a decimal amount. AsXml writes that
 * amount as the value attribute, and ToString writes it for debugging.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Actions {
	public class TransactionTaxAction : TransactionAction {

		public override string Name
		{
			get { return "TAX"; }
		}

		public decimal Amount { get; set; }

		/// <summary>
		/// XAttribute formats the decimal with invariant culture, so the separator is always a dot
		/// regardless of the machine's locale.
		/// </summary>
		public override XElement AsXml() {
			return new XElement("Action", 
									new XAttribute("name", Name),
                                    new XAttribute("count", this.Count),                     
									new XAttribute("order", this.Order),
                                    new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
									new XAttribute("value", this.Amount),
									new XAttribute("description", ""),
									new XAttribute("duration", this.Duration));
		}

		public override string ToString() {
			// Amount appears under the label Gross, the same as in the adjust-payment action.
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Gross={Amount}, Order={Order}, CreatedOn={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Duration={Duration}, Transaction={Transaction}]";
		}
	}
}
