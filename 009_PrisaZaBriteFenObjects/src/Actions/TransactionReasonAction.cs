/*
 * Attaches a free-text Reason to the transaction as a REASON action, written into the description
 * attribute.
 */
using System;
using System.Xml.Linq;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionReasonAction :TransactionAction
	{
		#region Properties
		public override string Name { get { return "REASON"; } }

		/// <summary>
		/// Kept exactly as assigned; unlike the base Description, it does not pass through
		/// RemoveSpecialCharacters.
		/// </summary>
		public string Reason { get; set; }

		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// A null Reason becomes an empty description, and the value attribute is always empty.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", string.Empty),
				new XAttribute("description", Reason ?? string.Empty),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Transaction={Transaction}, Reason={Reason}]";
		}
		#endregion
	}
}
