/*
 * Row shape linking a register's ID and GUID to its controller and number.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class RegisterMergeModel
    {
        public long ControllerID { get; set; }
        public string Number { get; set; }
        public Guid RegisterGUID { get; set; }
        public long RegisterID { get; set; }
    }
}
