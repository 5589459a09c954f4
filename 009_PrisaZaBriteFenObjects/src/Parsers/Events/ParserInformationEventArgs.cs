using System;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// A line of information a parser hands to the host, with how important it is.
    /// </summary>
    public class ParserInformationEventArgs : EventArgs
    {
        public ParserInformationEventArgs(InformationPriority priority, string information)
        {
            Priority = priority;
            Information = information;
        }

        public InformationPriority Priority { get; }

        public string Information { get; }
    }
}
