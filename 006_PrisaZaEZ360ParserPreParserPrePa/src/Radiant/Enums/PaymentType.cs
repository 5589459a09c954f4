namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Enums
{
    /// <summary>
    /// Enumerates a list of the payment types.
    /// </summary>
    public enum PaymentType
    {
        /// <summary>
        /// No member has 0, so an unset value is none of these.
        /// </summary>
        Cash = 1,

        Card = 2,

        Gift = 3
    }
}
