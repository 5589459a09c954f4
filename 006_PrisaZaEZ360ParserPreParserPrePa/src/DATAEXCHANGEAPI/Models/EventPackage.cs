/*
 * Collects the XML bodies of messages sharing a TransID into one growing message, merging elements
 * that match by name and attributes and appending the rest. A package counts as closed once the
 * last node of its body reads TransmissionEnd. Its type is derived from the known-type elements it
 * contains.
 */
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.DATAEXCHANGEAPI.Models
{
    public class EventPackage
    {
        private MessageType type;

        public EventPackage()
        {
            Package = new DATAEXCHANGEAPIMessage();
        }

        public MessageType Type => GetPackageType();

        public long TransID { get; set; }

        public DATAEXCHANGEAPIMessage Package { get; set; }

        public XElement GetPackage => Package.Body;

        /// <summary>
        /// Compares the string form of the last node, ignoring case, so this is true only when that
        /// node renders exactly as TransmissionEnd.
        /// </summary>
        public bool IsClosed => string.Equals(Package.Body.LastNode.ToString(), "TransmissionEnd", System.StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Records only the message's first raw ID; Package must already hold a RawDataIDs list and
        /// a Body, as the package that ProcessData builds does.
        /// </summary>
        public void AddEvent(DATAEXCHANGEAPIMessage message)
        {
            Package.RawDataIDs.Add(message.RawDataID);
            MergeElements(Package.Body, message.Body);
        }

        /// <summary>
        /// Two elements match when their names are equal and neither has attributes, or when they
        /// have the same number of attributes and each of a's is found in b with an equal value:
        /// &lt;Item id="1"/&gt; matches &lt;Item id="1"/&gt;, but not &lt;Item id="2"/&gt; or
        /// &lt;Item/&gt;.
        /// </summary>
        private bool AreEquivalent(XElement a, XElement b)
        {
            if (a.Name != b.Name)
            {
                return false;
            }

            if (!(a.HasAttributes || b.HasAttributes))
            {
                return true;
            }

            if (!(a.HasAttributes && b.HasAttributes))
            {
                return false;
            }

            if (a.Attributes().Count() != b.Attributes().Count())
            {
                return false;
            }

            return a.Attributes().All(attA => b.Attributes(attA.Name).Count(attB => attB.Value == attA.Value) != 0);
        }

        /// <summary>
        /// Each child node of parentB is matched against all descendants of parentA at any depth,
        /// not just its children. The first match absorbs b's children recursively; otherwise b is
        /// appended to parentA. Text and other non-element nodes never match, so they are always
        /// appended.
        /// </summary>
        private void MergeElements(XElement parentA, XElement parentB)
        {
            foreach (var b in parentB.Nodes())
            {
                var found = false;

                foreach (var a in parentA.Descendants())
                {
                    if (b is XElement e && AreEquivalent(a, e))
                    {
                        MergeElements(a, e);
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    parentA.Add(b);
                }
            }
        }

        private MessageType GetPackageType()
        {
            // The type is cached after the first non-None result; a package without an element of
            // a known type leaves None and is looked up again on each call. Its first element is
            // never one (ParseType sends those at once), so every element is looked at.
            if (type != MessageType.UNKNOWN) return type;

            // The loop does not stop at a match, so the last known element wins: a body holding
            // Transaction and then Report yields REPORT.
            foreach (var element in Package.Body.Elements())
            {
                switch (element.Name.ToString().ToUpperInvariant())
                {
                    case "TRANSACTION":
                        type = MessageType.TRANSACTION;
                        break;
                    case "CASHOPERATION":
                        type = MessageType.CASH_OPERATION;
                        break;
                    case "REPORT":
                        type = MessageType.REPORT;
                        break;
                    case "ATTENDANCE":
                        type = MessageType.TIME_CLOCK;
                        break;
                }
            }

            return type;
        }
    }
}
