/*
 * Adds two video quality flags and a register GUID to the base text overlay message.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Communication
{
    public class TextOverlayMessageExtended : TextOverlayMessage
    {
        public bool VideoHQ { get; set; }
        public bool VideoLQ { get; set; }
        public Guid RegisterGUID{ get; set; }
    }
}
