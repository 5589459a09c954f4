/*
 * Marks the resumption of a paused transaction as a RESUME action. It shares the minimal attribute
 * set of BEGIN, END and SUSPEND.
 */
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions {
	public class TransactionResumeAction : TransactionAction {
		
		public override string Name
		{
			get { return "RESUME"; }
		}

		/// <summary>
		/// Only name, order, timestamp, an empty description and duration are emitted, with no
		/// count or value.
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
