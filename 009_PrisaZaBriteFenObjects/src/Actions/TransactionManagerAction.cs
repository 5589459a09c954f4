/*
 * Attaches a Manager to the transaction as a MANAGER action: ValueID exposes the manager's ID,
 * while the XML carries the manager's Number.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionManagerAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "MANAGER"; }
		}

		public Manager Manager { get; set; }

		public override long? ValueID
		{
			// Null when no Manager is set, the same as the base default.
			get => Manager?.ID;
		}
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// A missing Manager gives an empty value attribute instead of an error. Duration, by
			// contrast, has no guard and must be set.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", Manager?.Number ?? string.Empty),
				new XAttribute("description", string.Empty),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, CreatedOn={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Manager={Manager?.Number}, Transaction={Transaction}]";
		}
		#endregion
	}
}
