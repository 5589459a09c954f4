/*
 * Holds one register camera for text overlay: register GUID, camera ID and number, HQ and LQ
 * flags, and status text.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.TextoverlaySynchronization
{
    public class TextOverlayCamera
    {
        public Guid RegisterGUID { get; set; }
        public long CameraID { get; set; }
        public int CameraNumber { get; set; }

        public bool VideoHQ { get; set; }
        public bool VideoLQ { get; set; }

        public String Status { get; set; }
    }
}
