namespace PrisaZa.BriteFen.Objects
{
    /// <summary>
    /// Specify the information priority for logs and inbound communications. Sort from the lowest level to the highest
    /// </summary>
    public enum InformationPriority
    {
        /// <summary>
        /// The values rise with severity, so a level can be filtered by number. For example, a
        /// minimum of WARNING (2) keeps WARNING, ERROR and FATAL.
        /// </summary>
        TRACE = 0,
        INFORMATION = 1,
        WARNING = 2,
        ERROR = 3,
        FATAL = 4,
    }

    /// <summary>
    /// Specify a criteria that will be used for searching items
    /// </summary>
    public enum SearchBy
    {
        /// <summary>
        /// Will search by selected object ID
        /// </summary>
        ID,

        /// <summary>
        /// Will search by the selected object number
        /// </summary>
        NUMBER,

        /// <summary>
        /// Will search by the selected object name
        /// </summary>
        NAME,

        /// <summary>
        /// Search by object default settings
        /// </summary>
        DEFAULT,

        /// <summary>
        /// Search by object credit card settings
        /// </summary>
        IS_CREDIT_CARD,

        /// <summary>
        /// Search by object cash setting
        /// </summary>
        IS_CASH
    }
}
