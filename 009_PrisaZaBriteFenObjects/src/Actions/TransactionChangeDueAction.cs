/*
 * Records change due as a CHANGE_DUE action, carrying the Change amount into both the XML value
 * attribute and the debug text.
 */
using System;
using System.Xml.Linq;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionChangeDueAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "CHANGE_DUE"; }
		}

		public decimal Change { get; set; }
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// XAttribute's decimal conversion keeps Change's scale, so 2.50m is written as "2.50".
			// Duration is passed unchanged and must not be null, because XAttribute rejects a null
			// value.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", Change),
				new XAttribute("description", string.Empty),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Gross={Change}, Order={Order}, CreatedOn={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Duration={Duration}, Transaction={Transaction}]";
		}

		#endregion
	}
}
