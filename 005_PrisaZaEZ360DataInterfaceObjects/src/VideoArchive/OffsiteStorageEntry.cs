/*
 * Records one stored video segment of a camera: its location and controller, start and end dates,
 * a storage link and an optional size.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class OffsiteStorageEntry
    {
        public long LocationID { get; set; }
        public Guid LocationGUID { get; set; }

        public long ControllerID { get; set; }
        public Guid ControllerGUID { get; set; }

        public long CameraNumber { get; set; }

        public DateTime VideoEndDate { get; set; }
        public DateTime VideoStartDate { get; set; }

        public string StorageLink { get; set; }

        public long? FileSize { get; set; }

        /// <summary>
        /// Leaves every field at its default, with zero IDs, empty GUIDs and a null link.
        /// </summary>
        public OffsiteStorageEntry() { }

        /// <summary>
        /// Copies the camera identity from controllerModel and widens its int IDs and camera number
        /// to long. A null controllerModel throws NullReferenceException, and fileSize is null when
        /// it is omitted.
        /// </summary>
        public OffsiteStorageEntry(OffsiteStorageControllerModel controllerModel, DateTime startDate, DateTime endDate, string filepath, long? fileSize = null)
        {
            LocationID = controllerModel.LocationId;
            LocationGUID = controllerModel.LocationGuid;
            ControllerID = controllerModel.ControllerId;
            ControllerGUID = controllerModel.ControllerGuid;
            CameraNumber = controllerModel.CameraNumber;
            // The dates and the path are stored unchecked, so the start may fall after the end.
            VideoStartDate = startDate;
            VideoEndDate = endDate;
            StorageLink = filepath;
            FileSize = fileSize;
        }
    }
}
