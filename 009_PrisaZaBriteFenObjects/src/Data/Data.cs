namespace PrisaZa.BriteFen.Objects.Data
{
    using PrisaZa.BriteFen.Objects.Locations;
    using PrisaZa.BriteFen.Objects.Transactions;
    using System;

    /// <summary>
    /// Data transaction.
    /// </summary>
    /// <seealso cref="PrisaZa.BriteFen.Objects.DBObject" />
    /// <seealso cref="PrisaZa.BriteFen.Objects.Transactions.IPreParserObject" />
    /// <seealso cref="PrisaZa.BriteFen.Objects.Transactions.IParserObject" />
    public class Data : DBObject, IPreParserObject, IParserObject
    {
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public Location Location { get; set; }

        /// <summary>
        /// Gets or sets the register.
        /// </summary>
        /// <value>
        /// The register.
        /// </value>
        public Register Register { get; set; }

        /// <summary>
        /// Gets or sets the employee.
        /// </summary>
        /// <value>
        /// The employee.
        /// </value>
        public Employee Employee { get; set; }

        /// <summary>
        /// Gets or sets the time of the UTC.
        /// </summary>
        /// <value>
        /// The time of the UTC.
        /// </value>
        public DateTime UtcTime { get; set; }

        /// <summary>
        /// Gets or sets the local time.
        /// </summary>
        /// <value>
        /// The local time.
        /// </value>
        public DateTime LocalTime { get; set; }

        /// <summary>
        /// Gets or sets the UTC.
        /// </summary>
        /// <value>
        /// The UTC.
        /// </value>
        public long Utc { get; set; }

        /// <summary>
        /// Gets or sets the raw data identifier.
        /// </summary>
        /// <value>
        /// The raw data identifier.
        /// </value>
        public long RawDataID { get; set; }

        /// <summary>
        /// Gets or sets the business day key.
        /// </summary>
        /// <value>
        /// The business day key.
        /// </value>
        public int BusinessDayKey { get; set; }

        /// <summary>
        /// Gets or sets the raw data.
        /// </summary>
        /// <value>
        /// The raw data.
        /// </value>
        public string RawData { get; set; }

        /// <summary>
        /// Gets or sets the number raw.
        /// </summary>
        /// <value>
        /// The number raw.
        /// </value>
        public string NumberRaw { get; set; }

        /// <summary>
        /// it save the ValueAsQuantity of Pre-parser
        /// </summary>
        /// <value>
        /// The number.
        /// </value>
        public long Number { get; set; }
    }
}
