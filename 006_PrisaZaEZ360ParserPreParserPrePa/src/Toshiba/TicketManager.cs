/*
 * Routes each Toshiba ticket to the sender method that matches its event type.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba.Entities;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba
{
    class TicketManager : ITicketManager
    {
        private readonly ILogging _logger;
        private readonly IMessageSender _messageSender;

        public TicketManager(IMessageSender messageSender)
        {
            _logger = MainLogger.GetLogger;
            _messageSender = messageSender;
        }

        public void ChooseProperEndpointForTicketAndSendItThere(ToshibaTicket ticket)
        {
            // Matching is exact and case-sensitive on the EventType string, so "logon" falls to
            // the default branch.
            switch (ticket.EventType)
            {
                case "Logon":
                case "Logoff":
                    _messageSender.SendTimeClock(ticket);
                    break;
                case "OpenDrawer":
                    _messageSender.SendCashOperation(ticket);
                    break;
                case "Sale":
                case "TicketVoid":
                case "PostVoid":
                case "NoSale":
                    _messageSender.SendTransaction(ticket);
                    break;
                // Unknown types never take the time clock path. IsSaleEvent sends them as
                // transactions, and anything else is sent as a cash operation. The warning logged
                // here does not name the type.
                default:
                    _logger.Warning("Unknown event type");
                    if (ticket.IsSaleEvent())
                        _messageSender.SendTransaction(ticket);
                    else
                        _messageSender.SendCashOperation(ticket);
                    break;
            }
        }
    }
}
