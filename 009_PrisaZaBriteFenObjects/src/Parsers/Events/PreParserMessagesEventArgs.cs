using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// Asks the host for the messages since LastActionDate. A handler sets Messages; without
    /// one it stays an empty list.
    /// </summary>
    public class PreParserMessagesEventArgs : EventArgs
    {
        public PreParserMessagesEventArgs(DateTime lastActionDate)
        {
            LastActionDate = lastActionDate;
            Messages = new List<Message>();
        }

        public DateTime LastActionDate { get; }

        public List<Message> Messages { get; set; }
    }
}
