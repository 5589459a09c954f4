using System;

namespace PrisaZa.EZ360Parser.PreParser.Senders
{
    /// <summary>
    /// Raw data IDs whose messages the web service has accepted.
    /// </summary>
    public class SenderUpdateMessageStatusEventArgs : EventArgs
    {
        public SenderUpdateMessageStatusEventArgs(long[] rawDataIDs)
        {
            RawDataIDs = rawDataIDs;
        }

        public long[] RawDataIDs { get; }
    }
}
