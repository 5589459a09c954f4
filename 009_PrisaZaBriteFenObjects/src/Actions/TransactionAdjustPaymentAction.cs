/*
 * Represents a payment adjustment within a transaction as an ADJUST_PAYMENT action that carries a
 * decimal amount. It turns that amount into an Action XML element or a debug string.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Actions {
	public class TransactionAdjustPaymentAction : TransactionAction {

		public override string Name
		{
			get { return "ADJUST_PAYMENT"; }
		}

		public decimal Amount { get; set; }

		/// <summary>
		/// Amount goes into the value attribute. A null Duration is written as 0, so the duration
		/// attribute is always present. created_on uses a 24-hour clock with no zone or fraction,
		/// for example 2021-03-04 17:05:09.
		/// </summary>
		public override XElement AsXml() {
			return new XElement("Action", 
									new XAttribute("name", Name),
                                    new XAttribute("count", this.Count),                     
									new XAttribute("order", this.Order),
                                    new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
									new XAttribute("value", this.Amount),
									new XAttribute("description", ""),
									new XAttribute("duration", this.Duration ?? 0));
		}

		public override string ToString() {
			// Amount appears under the label Gross here.
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Gross={Amount}, Order={Order}, CreatedOn={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Duration={Duration}, Transaction={Transaction}]";
		}
	}
}
