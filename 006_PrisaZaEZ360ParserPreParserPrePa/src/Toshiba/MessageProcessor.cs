/*
 * Turns each incoming message body into Toshiba tickets and passes the recent ones on for sending.
 * ProcessMessages calls SliceMessage, which parses the body as XML and picks out the Ticket
 * elements. Each element is wrapped in a ToshibaTicket tied to its source message, and the list
 * goes to ProcessTickets. ProcessTickets drops tickets older than the age limit and gives the rest
 * to the ticket manager, which chooses where each one is sent. Failures are written to the
 * message's Status rather than thrown. UpdateMessages runs afterwards and marks as parsed only the
 * messages still in PROCESSING, so any error status set during processing is kept.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba.Entities;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba
{
    class MessageProcessor : IMessageProcessor
    {
        /// <summary>
        /// Age limit in whole days: a ticket is still processed while its elapsed day count is at
        /// most this value.
        /// </summary>
        private const int PastDaysTransactionsWontBeProcessed = 7;
        private const string TransportContentNodeName = "TransportContent";
        private const string TicketNodeName = "Ticket";

        private readonly ILogging _logger;
        private readonly ITicketManager _ticketManager;

        public MessageProcessor(IMessageSender messageSender)
        {
            _logger = MainLogger.GetLogger;
            _ticketManager = new TicketManager(messageSender);
        }

        public void ProcessMessages(IList<Message> messages)
        {
            foreach (var message in messages)
            {
                // Tickets are built eagerly with ToList so the count check below sees the whole
                // slice. Each ticket keeps a reference to its message so later steps can set that
                // message's status.
                var tickets = SliceMessage(message).Select(t => new ToshibaTicket(t, message)).ToList();
                if(tickets.Count > 0)
                {
                    ProcessTickets(tickets);
                }
                else
                {
                    // An empty slice marks the message as invalid input. Examples are a
                    // TransportContent with no Ticket children, or a root that is neither
                    // TransportContent nor Ticket.
                    message.Status = MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA;
                }
            }
        }

        /// <summary>
        /// Method for XPath sequence "/TransportContent/Ticket"
        /// </summary>
        /// <param name="message"></param>
        /// <returns>Returns well formed XElements with content</returns>
        public IList<XElement> SliceMessage(Message message)
        {
            var xelement = ParseMessageBodyIntoXElement(message.Body);
            if (xelement != null)
            {
                // The root's local name is compared, ignoring any namespace. The child lookup here
                // and the Elements call below use un-namespaced names.
                var transportContent = xelement.Name.LocalName.Equals(TransportContentNodeName)
                    ? xelement
                    : xelement.Element(TransportContentNodeName);
                // A bare Ticket root is accepted as a single ticket; any other root must be a
                // TransportContent or have a TransportContent child.
                if (transportContent == null && xelement.Name.LocalName.Equals(TicketNodeName))
                    return new List<XElement> { xelement };
                // Only direct Ticket children are returned. When no TransportContent is found, the
                // result is an empty list rather than null.
                return transportContent?.Elements(TicketNodeName).ToList()
                       ?? new List<XElement>();
            }

            _logger.Warning("Cannot parse message body.");
            message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
            return new List<XElement>();
        }

        public void ProcessTickets(IList<ToshibaTicket> tickets)
        {
            foreach (var ticket in tickets)
            {
                // TimeSpan.Days truncates, so 7 days 23 hours counts as 7 and the ticket is still
                // sent, while 8 days is rejected. An event time in the future gives a negative
                // count and is sent.
                var daysElapsed = (DateTime.UtcNow - ticket.EventTime.UtcDateTime).Days;
                if (daysElapsed <= PastDaysTransactionsWontBeProcessed)
                    _ticketManager.ChooseProperEndpointForTicketAndSendItThere(ticket);
                else
                {
                    _logger.Information(
                        $"Old Transaction Rejected. {daysElapsed} days.");
                    ticket.Message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA;
                }
            }
        }

        private XElement ParseMessageBodyIntoXElement(string messageBody)
        {
            try
            {
                // Any parse exception, including one raised for a null body, is logged and turned
                // into null. SliceMessage can then flag this one message instead of the whole
                // batch stopping.
                return XElement.Parse(messageBody);
            }
            catch (Exception)
            {
                _logger.Error("Error at parsing XML message body.");
                return null;
            }
        }

        public void UpdateMessages(IList<Message> messages)
        {
            messages
                .Where(m => m.Status == MessageStatus.PROCESSING)
                .ForEach(m => m.Status = MessageStatus.PARSED);

        }
    }
}
