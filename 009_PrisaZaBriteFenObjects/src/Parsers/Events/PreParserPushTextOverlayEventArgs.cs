using System;
using PrisaZa.BriteFen.Objects.Communication;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// A text a parser wants shown over the video of a register.
    /// </summary>
    public class PreParserPushTextOverlayEventArgs : EventArgs
    {
        public string Message { get; set; }

        public Guid RegisterGuid { get; set; }

        public string RegisterId { get; set; }

        public DateTime VideoDateTime { get; set; }

        public TextOverlayMode Mode { get; set; }

        public bool MultiLineMessage { get; set; }
    }
}
