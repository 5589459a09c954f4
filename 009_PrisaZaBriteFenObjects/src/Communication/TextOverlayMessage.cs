using System;

namespace PrisaZa.BriteFen.Objects.Communication
{
    /// <summary>
    /// Represent a register call to the OverlayEventHandler of a registered application
    /// </summary>
    public class TextOverlayMessage
    {
        public string Receipt { get; set; }
        public int RegisterNumber { get; set; }
        /// <summary>
        /// Short matches the type used for camera numbers in the pre-parser configuration.
        /// </summary>
        public short CameraNumber { get; set; }
        public DateTime VideoDateTime { get; set; }
    }
}
