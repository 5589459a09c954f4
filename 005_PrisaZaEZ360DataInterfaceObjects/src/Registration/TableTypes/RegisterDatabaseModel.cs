/*
 * Row shape for one register on a controller, tied to a model and a revenue id and optionally to a
 * view and camera, with name, number, status and audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes
{
    public class RegisterDatabaseModel
    {
        public long? RegisterID { get; set; }
        public Guid RegisterGUID { get; set; }
        public long ModelID { get; set; }
        public long ControllerID { get; set; }
        public long RevenueID { get; set; }
        public long? ViewID { get; set; }
        /// <summary>
        /// CameraID and CameraNumber are both optional.
        /// </summary>
        public long? CameraID { get; set; }
        public short? CameraNumber { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }
        public string Identification { get; set; }
        public int Number { get; set; }
        public char? Status { get; set; }

        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
