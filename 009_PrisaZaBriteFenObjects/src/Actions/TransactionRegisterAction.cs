/*
 * Records which register a transaction is tied to. The register's ID is exposed through ValueID,
 * and its number is written as the value attribute of an XML Action element.
 */
using PrisaZa.BriteFen.Objects.Locations;
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionRegisterAction : TransactionAction
    {
        public override string Name { get { return "REGISTER"; } }
        public Register Register { get; set; }

        /// <summary>
        /// Returns null when no register is set, because the null-conditional turns the missing
        /// register into a null long.
        /// </summary>
        public override long? ValueID => Register?.ID;

        public override XElement AsXml()
        {
            // Casting to object lets the ?? operator combine the register number with a string.
            // With no register, value becomes an empty string instead of throwing.
            return new XElement("Action",
                           new XAttribute("name", Name),
                           new XAttribute("count", this.Count),
                           new XAttribute("order", this.Order),
                           new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                           new XAttribute("value", (object)this.Register?.Number ?? String.Empty),
                           new XAttribute("description", String.Empty),
                           new XAttribute("duration", this.Duration)
            );
        }

        public override String ToString()
        {
            // Register?.Name keeps ToString working when no register is set.
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Register={Register?.Name}, Transaction={Transaction}]";
        }
    }
}
