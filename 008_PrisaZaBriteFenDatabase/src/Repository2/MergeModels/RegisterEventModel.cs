/*
 * Row shape for a register event: its ID and type, business day, location and register, plus
 * separate event and video timestamps.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class RegisterEventModel
    {
        public long EventID { get; set; }
        public int BusinessDayKey { get; set; }
        public long LocationID { get; set; }
        public long RegisterID { get; set; }
        public int EventTypeID { get; set; }
        public DateTime Date { get; set; }
        public DateTime VideoDateTime { get; set; }
    }
}
