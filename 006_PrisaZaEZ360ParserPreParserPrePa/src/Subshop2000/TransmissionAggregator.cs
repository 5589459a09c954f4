using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000
{
    /// <summary>
    /// Adds the rows of one table to a section of the root, e.g. the rows of a dalesjrdTable as
    /// Items/Item. A section of the same name is reused, so several tables share it.
    /// </summary>
    internal class TransmissionAggregator : ITransmissionAggregator
    {
        private readonly string sectionName;
        private readonly string itemName;

        public TransmissionAggregator(string sectionName, string itemName)
        {
            this.sectionName = sectionName;
            this.itemName = itemName;
        }

        /// <summary>
        /// Without a table the section is added with no rows.
        /// </summary>
        public string AttachTo(string nodeToAttach, XElement elementsToBeAggregated)
        {
            XElement root = XElement.Parse(nodeToAttach, LoadOptions.None);
            XElement section = root.Element(sectionName);
            if (section == null)
            {
                section = new XElement(sectionName);
                root.Add(section);
            }

            if (elementsToBeAggregated != null)
            {
                foreach (XElement row in elementsToBeAggregated.Elements())
                {
                    section.Add(new XElement(itemName, row.Attributes(), row.Nodes()));
                }
            }

            return root.ToString();
        }
    }
}
