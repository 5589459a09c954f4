/*
 * Opens a context on the database named Alerts through the base DbContext and keeps one extra
 * setting for derived classes.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Context for the Alerts database, where sensor events are written.
    /// </summary>
    public class AlertsDbContext : DbContext
    {
        public AlertsDbContext(long processID, string connectionString, int commandTimeout, int commandTimeoutInterval, ParserType parserType, int maxReprocessNotificationDaysDiff, int databaseConnectionTries, int delayAfterDatabaseError) :
            base(processID, connectionString, commandTimeout, commandTimeoutInterval, parserType, "Alerts", databaseConnectionTries, delayAfterDatabaseError)
        {
            // This is the only parameter not passed to the base; it is set once here and read
            // through the protected getter.
            MaxReprocessNotificationDaysDiff = maxReprocessNotificationDaysDiff;
        }

        protected int MaxReprocessNotificationDaysDiff { get; }
    }
}
