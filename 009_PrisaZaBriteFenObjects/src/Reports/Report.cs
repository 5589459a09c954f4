/*
 * Describes a register report: its type, business day and time keys, who created and changed it,
 * the raw source data with a checksum, an attached receipt, and an ordered list of ReportItems.
 * The constructor creates an empty item list and a fresh ReportType, so neither is null on a new
 * report. Clone returns a new Report whose values are copied and whose object references, items
 * included, are shared with the original.
 */
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Receipts;

namespace PrisaZa.BriteFen.Objects.Reports
{
    /// <summary>
    /// Represents a Register Report.
    /// </summary>
    public class Report : DBParserObject , IReceiptObject , ICloneable, IPreParserObject, IParserObject
    {
        /// <summary>
        /// Generic report name.
        /// </summary>
        public static readonly string DefaultName = "REPORT";

        /// <summary>
        /// Gets the type of the report.
        /// </summary>
        public ReportType ReportType { get; set; }

        public DateTime ReportDate { get; set; }
        /// <summary>
        /// Gets or sets the business key.
        /// </summary>
        public Int16 BusinessTimeKey { get; set; }
        public Int16 BusinessTimeExtKey { get; set; }
        public string Key { get; set; }
        public string Description { get; set; }
        public Manager Manager { get; set; }
        public Int64 OriginalID { get; set; }
        public DateTime VideoDateTime { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public Int64 CreatedBy { get; set; }
        public Int64 ModifiedBy { get; set; }
        public ulong Checksum { get; set; }
        public string RawData { get; set; }
        public Int64 RawDataID { get; set; }
        public Receipt Receipt { get; set; }
        /// <summary>
        /// Gets the report-items. E.g. logged-in, logged-out, sales, payment, finalized, discount-items, etc.
        /// </summary>
        /// <value>The report items.</value>
        public ICollection<ReportItem> ReportItems { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Report"/> class.
        /// </summary>
        public Report()
        {
            ReportItems = new List<ReportItem>();
            // A new ReportType, so ReportType is not null right after construction.
            ReportType = new ReportType();
        }
        /// <summary>
        /// Shallow copy: ReportType, Location, Register, Employee, Manager and Receipt are the same
        /// instances in both reports, so changing one of them through the clone also changes it for
        /// the original.
        /// </summary>
        public object Clone()
        {
            // Also copies members declared on the base type, such as BusinessDayKey, Location,
            // NumberRaw and Utc; any base member not listed here keeps its default value in the
            // clone.
            Report report = new Report()
            {
                BusinessDayKey = this.BusinessDayKey,
                Location = this.Location,
                Register = this.Register,
                ReportType = this.ReportType,
                ReportDate = this.ReportDate,
                BusinessTimeKey = this.BusinessTimeKey,
                BusinessTimeExtKey = this.BusinessTimeExtKey,
                Key = this.Key,
                Description = this.Description,
                NumberRaw = this.NumberRaw,
                Name = this.Name,
                DisplayAs = this.DisplayAs,
                Employee = this.Employee,
                Manager = this.Manager,
                OriginalID = this.OriginalID,
                VideoDateTime = this.VideoDateTime,
                CreatedOn = this.CreatedOn,
                CreatedBy = this.CreatedBy,
                ModifiedOn = this.ModifiedOn,
                ModifiedBy = this.ModifiedBy,
                UtcTime = this.UtcTime,
                LocalTime = this.LocalTime,
                Utc = this.Utc,
                Checksum = this.Checksum,
                RawData = this.RawData,
                RawDataID = this.RawDataID,
                Receipt = this.Receipt
            };
            // ReportItems has no setter, so items are added one by one: the clone gets its own
            // list but the same item objects, e.g. a report with three items yields a clone whose
            // three items are those same three objects.
            foreach (var item in this.ReportItems)
            {
                report.ReportItems.Add(item);
            }
            return report;
        }
    }
}
