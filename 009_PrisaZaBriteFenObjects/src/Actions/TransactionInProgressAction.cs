/*
 * Marks the transaction as in progress with an INPROGRESS action that carries nothing beyond the
 * shared fields.
 */
using System;
using System.Xml.Linq;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionInProgressAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "INPROGRESS"; }
		}
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// The value and description attributes are written empty rather than left out.
			// Duration goes to XAttribute as it is, so it must not be null.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", string.Empty),
				new XAttribute("description", string.Empty),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Transaction={Transaction}]";
		}
		#endregion
	}
}
