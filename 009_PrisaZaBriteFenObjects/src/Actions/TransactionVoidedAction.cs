/*
 * Records that the transaction was voided as a VOIDED action with no fields of its own.
 */
using System;
using System.Xml.Linq;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionVoidedAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "VOIDED"; }
		}
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// Leaves out value and description. Duration is handed to XAttribute unchanged, so it
			// needs a value.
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
