/*
 * Declares a contract that parses a message and, in a separate call, updates that message's
 * status.
 */
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Processor
{
    internal interface IMessageProcessor
    {
        void Parse(Message x);
        void UpdateStatus(Message message);
    }
}
