/*
 * Row shape linking a sensor's ID and GUID to its controller and number.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class SensorMergeModel
    {
        public long ControllerID { get; set; }
        public Guid SensorGUID { get; set; }
        public long SensorID { get; set; }
        public string Number { get; set; }
    }
}
