/*
 * Describes a WinRest model tied to a Message. It holds the message type, XML element, body text,
 * number, process id and source ids.
 */
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Models
{
    internal interface IWinRestObject
    {
        MessageType MessageType { get; set; }

        Message Message { get; set; }

        XElement XElement { get; set; }

        string Body { get; set; }

        string Number { get; set; }

        long Process { get; set; }

        List<long> SourceIds { get; set; }

        /// <summary>
        /// Takes other IWinRestObject instances that the caller has matched to this one.
        /// </summary>
        void AttachEvents(IEnumerable<IWinRestObject> matchedEvents);
    }
}
