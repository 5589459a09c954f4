/*
 * Holds one text information item for overlay: its ID and date, a POS GUID, an int camera ID,
 * message text and command text.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.TextoverlaySynchronization
{
    public class TextOverlay_TextInformation
    {
        public long IdTextInformation { get; set; }

        public DateTime IdTextDate { get; set; }

        public Guid IdPos { get; set; }

        public int CameraId { get; set; }

        public string Message { get; set; }

        public string Command { get; set; }
    }
}
