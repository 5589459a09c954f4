/*
 * Records that a transaction was served and serializes that event as an XML Action element. It
 * also carries a flag that other code can read to decide whether the transaction is sent on.
 */
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionServedAction : TransactionAction
    {
        public override string Name { get { return "SERVED"; } }

        /// <summary>
        /// Defaults to false, so the flag is off unless a caller sets it.
        /// </summary>
        public bool SendTransaction { get; set; } = false;

        public override XElement AsXml()
        {
            // duration is written as an empty string when it has no value. For example, a Duration
            // of 45 gives 45, while null gives an empty attribute instead of a null being passed
            // to XAttribute.
            return new XElement("Action",
                           new XAttribute("name", Name),
                           new XAttribute("count", this.Count),
                           new XAttribute("order", this.Order),
                           new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                           new XAttribute("value", String.Empty),
                           new XAttribute("description", String.Empty),
                           new XAttribute("duration", this.Duration.HasValue ? this.Duration.ToString() : String.Empty)
            );
        }

        public override String ToString()
        {
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Duration={Duration}, Transaction={Transaction}, SendTransaction={SendTransaction}]";
        }
    }
}
