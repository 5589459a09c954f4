/*
 * Row shape linking a controller's ID and GUID to its location and model.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class ControllerMergeModel
    {
        public long LocationID { get; set; }
        public long ModelID { get; set; }
        public long ControllerID { get; set; }
        public Guid ControllerGUID { get; set; }
    }
}
