namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities
{
    /// <summary>
    /// Defines the allowable transaction statuses.
    /// </summary>
    enum TransactionStatus
    {
        /// <summary>
        /// The transaction has not yet been stored in the database.
        /// </summary>
        NEW,

        /// <summary>
        /// The transaction has been stored in the database.
        /// </summary>
        STORED,

        /// <summary>
        /// The transaction has been sent to the BriteFen.
        /// </summary>
        SENT
    }
}
