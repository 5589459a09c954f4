/*
 * Identifies one camera by location and controller IDs and GUIDs. It uses int IDs, where
 * OffsiteStorageEntry uses long.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class OffsiteStorageControllerModel
    {
        public int LocationId { get; set; }
        public Guid LocationGuid { get; set; }

        public int ControllerId { get; set; }
        public Guid ControllerGuid { get; set; }

        public int CameraNumber { get; set; }
    }
}
