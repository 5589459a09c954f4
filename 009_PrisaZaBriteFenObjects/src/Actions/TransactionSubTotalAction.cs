/*
 * Records a subtotal reached during a transaction and writes the amount as the value attribute of
 * an XML Action element.
 */
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionSubTotalAction : TransactionAction
    {
        public override string Name { get { return "SUBTOTAL"; } }

        /// <summary>
        /// The amount written to value. XAttribute formats it invariantly, for example 8.5m becomes
        /// 8.5.
        /// </summary>
        public decimal SubTotal { get; set; }

        public override XElement AsXml()
        {
            // Unlike the served action, a missing Duration is written as 0 and not as an empty
            // string.
            return new XElement("Action",
                           new XAttribute("name", Name),
                           new XAttribute("count", this.Count),
                           new XAttribute("order", this.Order),
                           new XAttribute("created_on", this.ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                           new XAttribute("value", this.SubTotal),
                           new XAttribute("description", String.Empty),
                           new XAttribute("duration", this.Duration ?? 0)
            );
        }

        public override String ToString()
        {
            return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, SubTotal={SubTotal}, Transaction={Transaction}]";
        }
    }
}
