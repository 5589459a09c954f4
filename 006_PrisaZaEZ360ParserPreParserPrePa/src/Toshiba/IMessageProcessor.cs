using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba
{
    /// <summary>
    /// Methods for sorting and updating messages
    /// </summary>
    internal interface IMessageProcessor
    {
        /// <summary>
        /// Both methods take a mutable list, so the caller's list may be reordered or changed in
        /// place.
        /// </summary>
        void ProcessMessages(IList<Message> messages);
        void UpdateMessages(IList<Message> messages);
    }
}
