/*
 * Turns one Message into a SimphonyEvent, the input that the overlay and register creators take.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Creators
{
    interface IEventCreator
    {
        SimphonyEvent GetEvent(Message message);
    }
}
