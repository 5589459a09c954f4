/*
 * Turns a Message into an IAlteriaObject, which holds the message with its type, XElement, body
 * and number.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Alteria.Creators.Interfaces
{
    interface IAlteriaObjectCreator
    {
        IAlteriaObject Create(Message message);

    }
}
