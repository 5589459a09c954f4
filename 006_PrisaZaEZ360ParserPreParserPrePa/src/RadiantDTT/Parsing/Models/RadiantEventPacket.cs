/*
 * Collects the events of one transaction, together with origin events copied from an earlier
 * stored transaction, and turns them into the XML payload that is sent on. It also keeps a rolling
 * list of text overlays and a compact newline-joined text built from them. The
 * InsertRadiantOverlay overloads trim that list by a line budget and by time gap, AddOverlay
 * appends without trimming, and GetCompactOverlay rebuilds the text from the list. The message
 * type is derived from the events on every read, so it reflects whatever events are present at
 * send time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Factories;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models
{
    internal class RadiantEventPacket
    {
        #region Constructors

        public RadiantEventPacket()
        {
            RadiantEvents = new List<RadiantEvent>();
            OriginRadiantEvents = new List<RadiantEvent>();
            RadiantOverlays = new List<RadiantOverlay>();
            RadiantOverlayProducts = new List<RadiantOverlayProduct>();
            CompactOverlay = new StringBuilder();
        }

        #endregion

        #region Public Properties

        public IList<RadiantEvent> OriginRadiantEvents { get; set; }
        public IList<RadiantEvent> RadiantEvents { get; set; }

        public IList<RadiantOverlay> RadiantOverlays { get; set; }

        public IList<RadiantOverlayProduct> RadiantOverlayProducts { get; set; }

        public MessageType MessageType => MessageTypeFactory.GetMessageType(RadiantEvents);

        public ParserType ParserType => ParserType.RADIANTDTT;

        /// <summary>
        /// Taken from the newest event, or DateTime.MinValue when the packet has no events.
        /// </summary>
        public DateTime CreationTime => RadiantEvents.LastOrDefault()?.CreationTime ?? DateTime.MinValue;

        public Location Location { get; set; }

        public StringBuilder CompactOverlay { get; set; }

        public string Key { get; set; }

        public long Number { get; set; }

        public DateTime ModifiedOn { get; set; }

        public DateTime SentOn { get; set; }

        public bool ToSend { get; set; }

        public int Register { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each overlay counts as its LineCount plus one extra line when its body is longer than 45
        /// characters. At most the oldest overlay is dropped per call, and the check runs before
        /// the new one is added, so the total may still exceed maxLineCount afterwards. For
        /// example, with maxLineCount 3 and three one-line overlays, one of them 50 characters
        /// long, the count is 3 + 1 = 4 &gt; 3, so the first overlay is removed. An overlay whose
        /// LocalDateTime is already present is not added.
        /// </summary>
        public void InsertRadiantOverlay(RadiantOverlay radiantOverlay, int maxLineCount)
        {
            // Remove if needed
            if ((RadiantOverlays.Sum(x => x.LineCount) + RadiantOverlays.Count(x => x.Body.Length > 45)) > maxLineCount)
            {
                RadiantOverlays.RemoveAt(0);
            }

            // Insert
            if (RadiantOverlays.All(x => x.LocalDateTime != radiantOverlay.LocalDateTime))
            {
                RadiantOverlays.Add(radiantOverlay);
            }
        }

        /// <summary>
        /// An overlay arriving more than displayTimeSpan seconds after the last one starts a fresh
        /// display, so the overlay list and the compact text are both cleared first. For example,
        /// with displayTimeSpan 10 and the last overlay at 0 s, a new one at 15 s clears the list,
        /// while one at 8 s or exactly 10 s is appended under the line budget.
        /// </summary>
        public void InsertRadiantOverlay(RadiantOverlay radiantOverlay, int maxLineCount, int displayTimeSpan)
        {
            if (RadiantOverlays.Any())
            {
                if ((radiantOverlay.LocalDateTime - RadiantOverlays.Last().LocalDateTime).TotalSeconds > displayTimeSpan)
                {
                    RadiantOverlays.Clear();
                    CompactOverlay.Clear();
                }
            }

            InsertRadiantOverlay(radiantOverlay, maxLineCount);
        }

        public string GetCompactOverlay()
        {
            // The text is rebuilt from scratch on each call, so text appended earlier by
            // AddOverlay is replaced and overlays dropped by trimming vanish from it.
            CompactOverlay.Clear();

            foreach (var radiantOverlay in RadiantOverlays)
            {
                // The first body gets no leading separator, so bodies A and B give A, a newline,
                // then B.
                if (CompactOverlay.Length == 0)
                {
                    CompactOverlay.Append(radiantOverlay.Body);
                }
                else
                {
                    CompactOverlay.Append("\n" + radiantOverlay.Body);
                }
            }

            return CompactOverlay.ToString();
        }

        public void AddOverlay(RadiantOverlay radiantOverlay)
        {
            // Uses the same timestamp de-duplication as InsertRadiantOverlay but applies no line
            // budget, and it extends the compact text in place instead of rebuilding it.
            if (RadiantOverlays.All(x => x.LocalDateTime != radiantOverlay.LocalDateTime))
            {
                RadiantOverlays.Add(radiantOverlay);

                if (CompactOverlay.Length == 0)
                {
                    CompactOverlay.Append(radiantOverlay.Body);
                }
                else
                {
                    CompactOverlay.Append("\n" + radiantOverlay.Body);
                }
            }
        }

        /// <summary>
        /// IDs follow the order in which events were added, not the sorted order used in the XML,
        /// and every event must have a Message.
        /// </summary>
        public long[] GetMessageIDs() => RadiantEvents.Select(x => x.Message.ID).ToArray();

        /// <summary>
        /// Builds a POSOutput element whose vendor and type attributes are enum names. Under it,
        /// RawData holds one Element per event, and an OriginRawData section is added only when
        /// origin events exist. Each Element carries the event and message attributes, with the
        /// message body as escaped text content.
        /// </summary>
        public XElement GetXElement()
        {
            // Add Information
            var transactionXElement = new XElement("POSOutput",
                                        new XAttribute("vendor", ParserType.RADIANTDTT.ToString()),
                                        new XAttribute("type", MessageType.ToString()),
                                        new XAttribute("number", Number)
                                       );

            // Add RawData
            var xRawData = new XElement("RawData");

            foreach (var radiantEvent in OrderRadiantEvents(RadiantEvents))
            {
                xRawData.Add(new XElement("Element",
                                          new XAttribute("eventID", radiantEvent.EventId),
                                          new XAttribute("eventType", radiantEvent.EventType.ToString()),
                                          new XAttribute("localTime", radiantEvent.Message.LocalTime),
                                          new XAttribute("utcTime", radiantEvent.Message.UtcTime),
                                          radiantEvent.Message.Body
                                         ));
            }

            transactionXElement.Add(xRawData);

            // Add Origin RawData
            if (OriginRadiantEvents.Any())
            {
                var originRawData = new XElement("OriginRawData");

                foreach (var radiantEvent in OrderRadiantEvents(OriginRadiantEvents))
                {
                    originRawData.Add(new XElement("Element",
                                                   new XAttribute("eventID", radiantEvent.EventId),
                                                   new XAttribute("eventType", radiantEvent.EventType.ToString()),
                                                   new XAttribute("localTime", radiantEvent.Message.LocalTime),
                                                   new XAttribute("utcTime", radiantEvent.Message.UtcTime),
                                                   radiantEvent.Message.Body
                                                  ));
                }

                transactionXElement.Add(originRawData);
            }

            return transactionXElement;
        }

        #endregion

        #region Private Methods

        private IList<RadiantEvent> OrderRadiantEvents(IList<RadiantEvent> radiantEvents)
        {
            // Sorts by message ID, with Date breaking ties. OrderBy is stable, so events equal on
            // both keys keep their list order.
            return radiantEvents.OrderBy(x => x.Message.ID)
                                .ThenBy(x => x.Date)
                                .ToList();
        }

        #endregion
    }
}
