/*
 * Marks the start of a transaction and serializes that event as an XML Action element that carries
 * only the shared attributes. It has no item, amount or value of its own.
 */
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionNewAction : TransactionAction
    {
        public override string Name { get { return "NEW"; } }

        public override XElement AsXml()
        {
            // value and description are written as empty strings, so that this element has the
            // same attribute set as every other action type.
            return new XElement("Action",
                           new XAttribute("name", Name),
                           new XAttribute("count", this.Count),
                           new XAttribute("order", this.Order),
                           new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                           new XAttribute("value", String.Empty),
                           new XAttribute("description", String.Empty),
                           new XAttribute("duration", this.Duration)
            );
        }

        public override String ToString()
        {
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Transaction={Transaction}]";
        }
    }
}
