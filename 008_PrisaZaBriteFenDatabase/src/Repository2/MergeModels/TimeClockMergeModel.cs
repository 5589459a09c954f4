/*
 * Row shape for an employee attendance record: employee, register, business day, clock-in time and
 * description.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class TimeClockMergeModel
    {
        public long EmployeeAttendanceID { get; set; }
        public int BusinessDayKey { get; set; }
        public long EmployeeID { get; set; }
        public DateTime ClockIn { get; set; }
        public long RegisterID { get; set; }
        public string Description { get; set; }
    }
}
