/*
 * Records a product override within a transaction as a PRODUCTOVERRIDDEN action. Its XML element
 * carries count and order, and it keeps the inherited ToString.
 */
using System;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionProductOverriddenAction : TransactionAction
    {
        public override string Name
        {
            get { return "PRODUCTOVERRIDDEN"; }
        }
        
        /// <summary>
        /// No amount is attached to this action, so value and description are always written as
        /// empty strings.
        /// </summary>
        public override XElement AsXml()
        {
            return new XElement("Action", 
                                new XAttribute("name", Name),
                                new XAttribute("count", Count),
                                new XAttribute("order", Order),
                                new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
                                new XAttribute("value", ""),
                                new XAttribute("description", ""),
                                new XAttribute("duration", Duration));
        }
    }
}
