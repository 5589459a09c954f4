/*
 * Records the transaction's TransactionType as a TYPE action. SendTransaction is kept on the
 * object but is not written to the XML.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Transactions;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionTypeAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "TYPE"; }
		}

		public TransactionType Type { get; set; }

		public bool SendTransaction { get; set; }
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// The value attribute holds the enum's number and description holds its member name.
			// Enum.GetName returns null for a number with no named member, and XAttribute rejects
			// null, so Type must hold a defined member.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", Convert.ToString((int)Type)),
				new XAttribute("description", Enum.GetName(typeof(TransactionType), Type)),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Type={Type}, Transaction={Transaction}, SendTransaction={SendTransaction}]";
		}
		#endregion
	}
}
