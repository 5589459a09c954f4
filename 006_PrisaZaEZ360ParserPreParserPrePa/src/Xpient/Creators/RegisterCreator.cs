/*
 * Creates a new XpientRegister from only the event's register id.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Creators
{
    internal class RegisterCreator : IRegisterCreator
    {
        public XpientRegister CreateRegister(XpientEvent xpientEvent, Message message)
        {
            return new XpientRegister(xpientEvent.RegisterId);
        }
    }
}
