using System;
using System.Data;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    /// <summary>
    /// 219
    /// </summary>
    public class RecordReportEntry : Record
    {
        /// <summary>
        /// Gets or sets the FuelFiguresTankDetailID.
        /// </summary>
        public int FuelFiguresTankDetailID { get; set; }

        /// <summary>
        /// Gets or sets the FuelFiguresHeaderID.
        /// </summary>
        public int FuelFiguresHeaderID { get; set; }

        /// <summary>
        /// Gets or sets the EntryDate.
        /// </summary>
        public DateTime EntryDate { get; set; }

        /// <summary>
        /// Gets or sets the FuelTankLookupID.
        /// </summary>
        public int FuelTankLookupID { get; set; }

        /// <summary>
        /// Gets or sets the TankNumber.
        /// </summary>
        public int TankNumber { get; set; }

        /// <summary>
        /// Gets or sets the FuelGradeLookupID.
        /// </summary>
        public int FuelGradeLookupID { get; set; }

        /// <summary>
        /// Gets or sets the FuelGradePLU.
        /// </summary>
        public string FuelGradePLU { get; set; }

        /// <summary>
        /// Gets or sets the FuelGradeDescription.
        /// </summary>
        public string FuelGradeDescription { get; set; }

        /// <summary>
        /// Gets or sets the OpeningDip.
        /// </summary>
        public double OpeningDip { get; set; }

        /// <summary>
        /// Gets or sets the OpeningFuelReadingTypeLookupID.
        /// </summary>
        public int OpeningFuelReadingTypeLookupID { get; set; }

        /// <summary>
        /// Gets or sets the OpeningFuelReadingAge.
        /// </summary>
        public double OpeningFuelReadingAge { get; set; }

        /// <summary>
        /// Gets or sets the SalesVolume.
        /// </summary>
        public double SalesVolume { get; set; }

        /// <summary>
        /// Gets or sets the GrossSalesAmountInc.
        /// </summary>
        public double GrossSalesAmountInc { get; set; }

        /// <summary>
        /// Gets or sets the NettSalesAmountInc.
        /// </summary>
        public double NettSalesAmountInc { get; set; }

        /// <summary>
        /// Gets or sets the DriveOffVolume.
        /// </summary>
        public double DriveOffVolume { get; set; }

        /// <summary>
        /// Gets or sets the DriveOffAmountInc.
        /// </summary>
        public double DriveOffAmountInc { get; set; }

        /// <summary>
        /// Gets or sets the DeliveryVolume.
        /// </summary>
        public double DeliveryVolume { get; set; }

        /// <summary>
        /// Gets or sets the AdjustmentsVolume.
        /// </summary>
        public double AdjustmentsVolume { get; set; }

        /// <summary>
        /// Gets or sets the ClosingDip.
        /// </summary>
        public double ClosingDip { get; set; }

        /// <summary>
        /// Gets or sets the ClosingFuelReadingTypeLookupID.
        /// </summary>
        public int ClosingFuelReadingTypeLookupID { get; set; }

        /// <summary>
        /// Gets or sets the ClosingFuelReadingAge.
        /// </summary>
        public double ClosingFuelReadingAge { get; set; }

        /// <summary>
        /// Gets or sets the GradeNumber.
        /// </summary>
        public int GradeNumber { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordReportEntry"/> class.
        /// </summary>
        public RecordReportEntry()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordReportEntry"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        public RecordReportEntry(DataRow row)
        {
            // Twenty-three columns are mapped by position with the record type at 0; the tank
            // detail row must keep this exact order.
            this.WriteValue(row, 0, "RecordTypeID");
            this.WriteValue(row, 1, "FuelFiguresTankDetailID");
            // FuelFiguresHeaderID links each entry to the report start and end records that share
            // the same header ID.
            this.WriteValue(row, 2, "FuelFiguresHeaderID");
            // EntryDate is a DateTime, so the column must hold a value convertible to a date.
            this.WriteValue(row, 3, "EntryDate");
            this.WriteValue(row, 4, "FuelTankLookupID");
            this.WriteValue(row, 5, "TankNumber");
            this.WriteValue(row, 6, "FuelGradeLookupID");
            this.WriteValue(row, 7, "FuelGradePLU");
            this.WriteValue(row, 8, "FuelGradeDescription");
            // Opening and closing readings each come as a dip, a reading type and an age, in that
            // column order.
            this.WriteValue(row, 9, "OpeningDip");
            this.WriteValue(row, 10, "OpeningFuelReadingTypeLookupID");
            this.WriteValue(row, 11, "OpeningFuelReadingAge");
            this.WriteValue(row, 12, "SalesVolume");
            this.WriteValue(row, 13, "GrossSalesAmountInc");
            this.WriteValue(row, 14, "NettSalesAmountInc");
            this.WriteValue(row, 15, "DriveOffVolume");
            this.WriteValue(row, 16, "DriveOffAmountInc");
            this.WriteValue(row, 17, "DeliveryVolume");
            this.WriteValue(row, 18, "AdjustmentsVolume");
            this.WriteValue(row, 19, "ClosingDip");
            this.WriteValue(row, 20, "ClosingFuelReadingTypeLookupID");
            this.WriteValue(row, 21, "ClosingFuelReadingAge");
            this.WriteValue(row, 22, "GradeNumber");
            // The checksum is set after all tank fields are filled.
            this.SetChecksum(row);
        }
    }
}
