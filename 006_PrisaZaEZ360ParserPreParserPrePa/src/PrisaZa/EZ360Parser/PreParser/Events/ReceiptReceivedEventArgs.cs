using PrisaZa.BriteFen.Objects.Communication;
using System;

namespace PrisaZa.EZ360Parser.PreParser.Events
{
    // Event data carrying a received receipt overlay message.
    public class ReceiptReceivedEventArgs : EventArgs
    {
        public TextOverlayMessageExtended Message;

        /// <summary>
        /// The message is stored as given, without any null check.
        /// </summary>
        public ReceiptReceivedEventArgs(TextOverlayMessageExtended message)
        {
            Message = message;
        }
    }
}
