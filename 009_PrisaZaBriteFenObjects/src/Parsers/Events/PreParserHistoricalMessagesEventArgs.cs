using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// Asks the host for past messages, PastHours back when no better starting point is known.
    /// A handler sets Messages; without one it stays an empty list.
    /// </summary>
    public class PreParserHistoricalMessagesEventArgs : EventArgs
    {
        public PreParserHistoricalMessagesEventArgs(int pastHours)
        {
            PastHours = pastHours;
            Messages = new List<Message>();
        }

        public int PastHours { get; }

        public List<Message> Messages { get; set; }
    }
}
