using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Context for the Archive database. Like DBArchive, it adds nothing to the base context.
    /// </summary>
    public class ArchiveDbContext : DbContext
    {
        public ArchiveDbContext(long processID, string connectionString, int commandTimeout, int commandTimeoutInterval, ParserType parserType, int databaseConnectionTries, int delayAfterDatabaseError) :
            base(processID, connectionString, commandTimeout, commandTimeoutInterval, parserType, "Archive", databaseConnectionTries, delayAfterDatabaseError)
        {
        }
    }
}
