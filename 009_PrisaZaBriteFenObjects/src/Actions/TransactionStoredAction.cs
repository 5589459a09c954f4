/*
 * Records a STORED action with no fields beyond the shared ones.
 */
using System;
using System.Xml.Linq;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionStoredAction :TransactionAction
	{
		#region Properties
		public override string Name { get { return "STORED"; } }
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// Unlike most subclasses, this one turns a null Duration into 0, as the base does, so
			// the element can be built whatever Duration holds. The value and description
			// attributes are written empty.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", string.Empty),
				new XAttribute("description", string.Empty),
				new XAttribute("duration", Duration ?? 0));
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Transaction={Transaction}]";
		}
		#endregion
	}
}
