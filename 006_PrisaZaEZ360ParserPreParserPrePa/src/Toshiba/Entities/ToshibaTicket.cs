/*
 * Reads the header fields of one ticket XML body, keeping the body and its source Message
 * alongside the event type, number and time it finds.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba.Entities
{
    public class ToshibaTicket
    {
	    private const string DefaultEventType = "Unknown";
	    private const string DefaultEventNum = "0";

	    //XML Nodes
	    private const string TicketHeaderNodeName = "TicketHeader";
	    private const string TicketItemNodeName = "TicketItem";
	    private const string TicketTimestampNodeTime = "TransTimestamp";

		//XML Node Attributes
		private const string TransTypeAttributeName = "TransType";

		//XML Node Values
		private const string TransNumNodeName = "TransNum";

		public string EventType { get; }

		public string EventNumber { get; set; }
		public XElement Body { get; }
		public Message Message { get; }
		private DateTimeOffset _eventTime;
		public DateTimeOffset EventTime => _eventTime;

        public ToshibaTicket(XElement body, Message messageOrigin)
        {
            Body = body;
			EventType = GetEventType(body);
			EventNumber = GetEventNumber(body);
			// The TryParse result is ignored, so EventTime stays at the default DateTimeOffset
			// when the timestamp is missing or cannot be parsed.
			DateTimeOffset.TryParse(GetDatetime(body), out _eventTime);
			Message = messageOrigin;
		}

		/// <summary>
		/// True only when the body has a direct TicketItem child.
		/// </summary>
		public bool IsSaleEvent()
		{
			return Body.Element(TicketItemNodeName) != null;
		}

		private static string GetDatetime(XContainer body)
		{
			return body.Element(TicketHeaderNodeName)?.Element(TicketTimestampNodeTime)?.Value;
		}

		private static string GetEventType(XContainer body)
		{
			// Taken from the TransType attribute of TicketHeader, or "Unknown" when the header or
			// the attribute is absent.
			return (string)body.Element(TicketHeaderNodeName)?.Attribute(TransTypeAttributeName) ?? DefaultEventType;
		}

		private static string GetEventNumber(XContainer body)
		{
			// The TransNum child of TicketHeader, or "0" when either is absent.
			return body.Element(TicketHeaderNodeName)?.Element(TransNumNodeName)?.Value ?? DefaultEventNum;
		}
	}
}
