/*
 * Declares processing and updating of Xpient message lists. OrderMessages accepts any IEnumerable
 * and returns an IList.
 */
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    internal interface IMessageProcessor
    {
        void ProcessMessages(IList<Message> messages);
        void UpdateMessages(IList<Message> messages);
        IList<Message> OrderMessages(IEnumerable<Message> messages);
    }
}
