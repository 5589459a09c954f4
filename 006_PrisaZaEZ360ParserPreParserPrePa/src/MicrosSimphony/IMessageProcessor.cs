using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony
{
    /// <summary>
    /// Deals with the <see cref="Message"/> objects retreived from the EZServer.
    /// </summary>
    internal interface IMessageProcessor
    {
        void ProcessMessages(IList<Message> messages);
        void UpdateMessages(IList<Message> messages);
        /// <summary>
        /// The input is only an IEnumerable, so the order comes back as the returned list.
        /// </summary>
        IList<Message> OrderMessages(IEnumerable<Message> messages);
    }
}
