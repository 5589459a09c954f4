/*
 * Marks a transaction being paused as a SUSPEND action. It is serialized with the same minimal
 * attributes as RESUME.
 */
namespace PrisaZa.BriteFen.Objects.Actions {
	using System.Xml.Linq;

	public class TransactionSuspendAction : TransactionAction {
		
		public override string Name {
			get { return "SUSPEND"; }
		}

		/// <summary>
		/// The timestamp is second-resolution text in yyyy-MM-dd HH:mm:ss form.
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
