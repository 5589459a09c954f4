/*
 * Declares three ways to send a ToshibaTicket: as a cash operation, as a time clock record or as a
 * transaction. The caller chooses which.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba
{
    /// <summary>
    /// Implements methods for sending entities
    /// </summary>
    internal interface IMessageSender
    {
        void SendCashOperation(ToshibaTicket ticket);

        void SendTimeClock(ToshibaTicket ticket);

        void SendTransaction(ToshibaTicket ticket);
    }
}
