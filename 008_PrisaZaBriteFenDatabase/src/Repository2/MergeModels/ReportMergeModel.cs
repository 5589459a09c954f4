namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    /// <summary>
    /// Row shape mapping a report ID to its key.
    /// </summary>
    public class ReportMergeModel
    {
        public long ReportID { get; set; }
        public string Key { get; set; }
    }
}
