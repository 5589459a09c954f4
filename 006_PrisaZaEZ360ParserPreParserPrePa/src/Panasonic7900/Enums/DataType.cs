namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Enums
{
    /// <summary>
    /// Enumerates a list of the allowed transaction data types.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Sales data of the day (=previous day)
        /// </summary>
        Sale = 1,

        /// <summary>
        /// NS data of the day (=previous day)
        /// </summary>
        NoSale,

        /// <summary>
        /// Alert history of the day (=previous day)
        /// </summary>
        Event,

        /// <summary>
        /// Time and attendance data of the day (stops in/out) (=previous day)
        /// </summary>
        Attendance,

        /// <summary>
        /// Employee opened/locked transaction/report data
        /// </summary>
        Employee,

        /// <summary>
        /// Training mode start/finish transaction/report data
        /// </summary>
        Device,
        /// <summary>
        /// Takes 7 from its place after Device, so inserting a member above it shifts this value.
        /// No member has 0, so default(DataType) names no type.
        /// </summary>
        CashOperation
    }
}
