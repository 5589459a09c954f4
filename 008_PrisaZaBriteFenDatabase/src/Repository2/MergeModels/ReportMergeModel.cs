namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    /// <summary>
    /// Row shape mapping a report ID to its key, business day, location, register and type.
    /// </summary>
    public class ReportMergeModel
    {
        public long ReportID { get; set; }
        public string Key { get; set; }
        public int BusinessDayKey { get; set; }
        public long LocationID { get; set; }
        public long RegisterID { get; set; }
        public long? ReportTypeID { get; set; }
    }
}
