/*
 * Named retention option with optional day, week and month counts and a default flag, plus audit
 * fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public class RetentionPeriod
    {
        public long? RetentionPeriodId { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }
        public int? DaysCount { get; set; }
        public int? WeeksCount { get; set; }
        public int? MonthsCount { get; set; }
        public bool? IsDefault { get; set; }
        public DateTime CreeatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }
}
