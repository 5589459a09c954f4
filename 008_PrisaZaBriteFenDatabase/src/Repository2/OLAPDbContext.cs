/*
 * Builds a context on the shared DbContext base for the "OLAP" database and keeps one extra
 * setting for derived classes.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Context for the OLAP database, where business days are queued for cube reprocessing.
    /// </summary>
    public class OLAPDbContext : DbContext
    {
        /// <summary>
        /// Every argument except maxReprocessNotificationDaysDiff goes straight to the base, in the
        /// same order as in ArchiveDbContext.
        /// </summary>
        public OLAPDbContext(long processID, string connectionString, int commandTimeout, int commandTimeoutInterval, ParserType parserType, int maxReprocessNotificationDaysDiff, int databaseConnectionTries, int delayAfterDatabaseError) :
            base(processID, connectionString, commandTimeout, commandTimeoutInterval, parserType, "OLAP", databaseConnectionTries, delayAfterDatabaseError)
        {
            MaxReprocessNotificationDaysDiff = maxReprocessNotificationDaysDiff;
        }

        /// <summary>
        /// Set once by the constructor; protected, so only this class and its subclasses can read
        /// it.
        /// </summary>
        protected int MaxReprocessNotificationDaysDiff { get; }
    }
}
