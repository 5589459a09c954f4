/*
 * Declares how an XpientTransaction is directed according to an XpientEvent, and a check of
 * whether an event is usable.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    internal interface ITransactionDispositor
    {
        void DirectTransaction(XpientEvent xpientEvent, XpientTransaction transaction);
        bool CheckIfUsable(XpientEvent xpientEvent);
    }
}
