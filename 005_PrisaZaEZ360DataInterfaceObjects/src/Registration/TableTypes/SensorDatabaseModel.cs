/*
 * Row shape for one sensor on a controller, tied to a model and optionally to a view, with name,
 * identification, number, nullable status character and audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes
{
    public class SensorDatabaseModel
    {
        /// <summary>
        /// SensorID is nullable, while SensorGUID is not.
        /// </summary>
        public long? SensorID { get; set; }
        public Guid SensorGUID { get; set; }
        public long ModelID { get; set; }
        public long ControllerID { get; set; }
        public long? ViewID { get; set; }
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
