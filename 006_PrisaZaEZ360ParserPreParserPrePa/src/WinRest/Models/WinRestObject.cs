/*
 * Holds one parsed WinRest message together with its XML form and the IDs of every message that
 * went into it.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Models
{
    internal class WinRestObject : IWinRestObject
    {
        public MessageType MessageType { get; set; }
        public Message Message { get; set; }
        public XElement XElement { get; set; }
        public string Body { get; set; }
        public string Number { get; set; }
        public long Process { get; set; }
        public List<long> SourceIds { get; set; }

        public void AttachEvents(IEnumerable<IWinRestObject> matchedEvents)
        {
            // With no XElement nothing happens, so neither the event bodies nor their IDs are
            // recorded. Otherwise an Events element is appended even when no events matched, and
            // each event's message ID is added to SourceIds next to its body.
            if (XElement != null)
            {
                var eventsElement = new XElement("Events");
                foreach (var @event in matchedEvents)
                {
                    SourceIds.Add(@event.Message.ID);
                    eventsElement.Add(new XElement("Event", @event.Body));   
                }
                
                XElement.Add(eventsElement);
            }
        }
    }
}
