namespace PrisaZa.EZ360DataInterface.Objects
{
    /// <summary>
    /// Type of operation that decides what to do at the database.
    /// </summary>
    public enum XOperationType
    {
        /// <summary>
        /// Merges the object specified to be validated.
        /// </summary>
        MERGE,
        /// <summary>
        /// Creates the object specified to be validated.
        /// </summary>
        CREATE,
        /// <summary>
        /// Deletes the object specified to be validated.
        /// </summary>
        DELETE,
        /// <summary>
        /// Reads the object specified to be validated.
        /// </summary>
        READ,
    }
}
