/*
 * Declares three ways to send an XpientTransaction: as a cash operation, as a time clock record or
 * as a transaction.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    internal interface IMessageSender
    {
        void SendCashOperation(XpientTransaction protoTransaction);
        void SendTimeClock(XpientTransaction protoTransaction);
        void SendTransaction(XpientTransaction protoTransaction);
    }
}
