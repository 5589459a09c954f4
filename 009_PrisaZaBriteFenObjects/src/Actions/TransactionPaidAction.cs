/*
 * Records that a transaction was paid and writes the gross amount into the value attribute of an
 * XML Action element.
 */
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionPaidAction : TransactionAction
    {
        public override string Name { get { return "PAID"; } }

        /// <summary>
        /// The paid amount; it is the only field specific to this action and is what ends up in
        /// value.
        /// </summary>
        public decimal Gross { get; set; }

        public override XElement AsXml()
        {
            // XAttribute formats the decimal through XmlConvert, independent of culture, so 12.50m
            // is written as 12.50, with a dot and not a comma.
            return new XElement("Action",
                           new XAttribute("name", Name),
                           new XAttribute("count", this.Count),
                           new XAttribute("order", this.Order),
                           new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                           new XAttribute("value", this.Gross),
                           new XAttribute("description", String.Empty),
                           new XAttribute("duration", this.Duration)
            );
        }

        public override String ToString()
        {
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Gross={Gross}, Order={Order}, CreatedOn={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Duration={Duration}, Transaction={Transaction}]";
        }
    }
}
