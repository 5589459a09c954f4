using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Creators
{
    /// <summary>
    /// Methods for creating XpientTransactions
    /// </summary>
    internal interface ITransactionCreator
    {
        /// <summary>
        /// Create XpientTransaction from XpientEvent,XpientRegister and definition from the message
        /// </summary>
        /// <param name="xpientEvent">Xpient event that was determined from the message</param>
        /// <param name="register">Xpient register that was determined from the message or from defaults</param>
        /// <param name="message">Raw parsing Message</param>
        /// <returns></returns>
        XpientTransaction CreateTransaction(XpientEvent xpientEvent, XpientRegister register, Message message);
    }
}
