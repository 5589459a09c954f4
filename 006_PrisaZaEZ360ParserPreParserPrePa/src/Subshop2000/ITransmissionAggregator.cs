using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000
{
    /// <summary>
    /// Interface provides methods to attach a number of transmittions into a single XML root
    /// </summary>
    /// <remarks>Some messages, like Transactions, are consisted of several XML fragments. This interface provides a method to attach a number of emplements into a root from the first message, so as to aggregate all data in a single service message</remarks>
    internal interface ITransmissionAggregator
    {
        /// <summary>
        /// Attach XML nodes to the root
        /// </summary>
        /// <param name="nodeToAttach">XML root that is used as a head node</param>
        /// <param name="elementsToBeAggregated">XML nodes (forming a tree) that will be attached to the root</param>
        /// <returns>Ready-to-use XML root containing all aggregated data</returns>
        string AttachTo(string nodeToAttach, XElement elementsToBeAggregated);
    }
}
