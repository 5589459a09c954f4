/*
 * Row shape for one camera on a controller: identity, naming, placement, network address and port,
 * video and audio flags, 360 and motion flags, configuration and status, with audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes
{
    public class CameraDatabaseModel
    {
        /// <summary>
        /// CameraID is nullable, while CameraGUID, ControllerID and ModelID are not.
        /// </summary>
        public long? CameraID { get; set; }
        public Guid CameraGUID { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }
        public long? PlacementID { get; set; }
        public string Identification { get; set; }
        public long ControllerID { get; set; }
        public short Number { get; set; }
        public long ModelID { get; set; }
        public string IP { get; set; }
        public int? Port { get; set; }
        public bool VideoHQ { get; set; }
        public bool VideoLQ { get; set; }
        public bool Audio { get; set; }
        /// <summary>
        /// AudioChannel is nullable and is kept apart from the Audio flag.
        /// </summary>
        public short? AudioChannel { get; set; }
        public string UUID { get; set; }
        public bool Is360 { get; set; }
        public bool MotionActive { get; set; }
        public long ConfigurationTypeID { get; set; }
        public string EffectiveConfig { get; set; }
        public char? Status { get; set; }

        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
