using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Creators
{
    /// <summary>
    /// Creates XpientRegister, either from message or defaults
    /// </summary>
    /// <remarks>
    /// I don't seem to be able to find good description of what this thing means.
    /// This looks like CashBox, but method names tend to use register, so i decided to keep it that way.
    /// </remarks>
    internal interface IRegisterCreator
    {
        /// <summary>
        /// Takes both the event and the raw message so a register can be built from either.
        /// </summary>
        XpientRegister CreateRegister(XpientEvent xpientEvent, Message message);
    }
}
