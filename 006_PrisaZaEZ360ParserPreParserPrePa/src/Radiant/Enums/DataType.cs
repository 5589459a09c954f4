namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Enums
{
    /// <summary>
    /// Enumerates a list of the allowed transaction data types.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Later members take 2 to 11 in order, so Undefined is 11, not 0. An unset field holds 0,
        /// which no member names.
        /// </summary>
        Sale = 1,

        Void,

        NoSale,

        Refund,

        Action,

        Summary,

        ClockIn,

        ClockOut,

        CashDrop,

        PaidOut,

        Undefined,
    }
}
