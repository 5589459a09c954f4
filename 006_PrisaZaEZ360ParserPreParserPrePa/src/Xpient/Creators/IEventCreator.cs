using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Creators
{
    /// <summary>
    /// Creates XpientEvent from a Message
    /// </summary>
    internal interface IEventCreator
    {
        XpientEvent CreateEvent(Message message);
    }
}
