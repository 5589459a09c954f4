/*
 * Links an Employee to the transaction as an EMPLOYEE action: ValueID exposes the employee's ID,
 * and the XML carries the employee's Number.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionEmployeeAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "EMPLOYEE"; }
		}

		public Employee Employee { get; set; }

		public override long? ValueID
		{
			// Null when no Employee is set, which matches the base default.
			get => Employee?.ID;
		}
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// The value attribute holds the employee Number, or an empty string when there is no
			// Employee. The ID reaches callers only through ValueID.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", Employee?.Number ?? string.Empty),
				new XAttribute("description", string.Empty),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Employee={Employee?.Number}, Transaction={Transaction}]";
		}
		#endregion
	}
}
