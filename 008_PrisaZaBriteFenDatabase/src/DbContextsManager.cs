/*
 * Builds one database context per configured database from a ParserConfiguration and gives callers
 * a single place to reach them. The constructor passes each context its own connection string plus
 * the shared timeout, retry-count and error-delay settings. Sales also gets the cache connection
 * and caching flag, Objects gets the sensor flag, and OLAP and Alerts get the reprocess day limit.
 * The remaining methods delegate: a full repository refresh fans out to several contexts and then
 * builds the language dictionaries, while object-only refresh, location lookups, connection checks
 * and service versions each go to a single context.
 */
using PrisaZa.BriteFen.Database.Repository2;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Communication;
using System.Data.SqlClient;

namespace PrisaZa.BriteFen.Database
{
    public class DbContextsManager
    {        
        /// <summary>
        /// Declared apart from the other context properties but assigned in the constructor like
        /// them; all are get-only, so each context lives as long as the manager.
        /// </summary>
        public AlertsDbContext Alerts { get; }

        public DbContextsManager(ParserConfiguration config)
        {
            // Every context gets the shared timeout, timeout interval, parser type, connection
            // tries and error delay, but the argument order is not uniform. OLAP and Alerts take
            // MaxReprocessNotificationDaysDiff before the tries and delay, Objects takes IsSensor
            // last, and Sales takes a second, cache connection string and the caching flag.
            Archive = new ArchiveDbContext(config.ProcessID, config.DBConnections.ArchiveConnectionString, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.DatabaseConnectionTries, config.DelayAfterDatabaseError);
            Sales = new SalesDbContext(config.ProcessID, config.DBConnections.SalesConnectionString, config.DBConnections.CacheConnectionString, config.IsDatabaseCachingEnabled, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.DatabaseConnectionTries, config.DelayAfterDatabaseError);
            Labor = new LaborDbContext(config.ProcessID, config.DBConnections.LaborConnectionString, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.DatabaseConnectionTries, config.DelayAfterDatabaseError);
            Objects = new ObjectsDbContext(config.ProcessID, config.DBConnections.ObjectsConnectionString, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.DatabaseConnectionTries, config.DelayAfterDatabaseError, config.IsSensor);
            Communication = new CommunicationDbContext(config.ProcessID, config.DBConnections.CommunicationConnectionString, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.DatabaseConnectionTries, config.DelayAfterDatabaseError);
            Reports = new ReportsDbContext(config.ProcessID, config.DBConnections.ReportsConnectionString, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.DatabaseConnectionTries, config.DelayAfterDatabaseError);
            Applications = new ApplicationsDbContext(config.ProcessID, config.DBConnections.ApplicationsConnectionString, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.DatabaseConnectionTries, config.DelayAfterDatabaseError);
            Controllers = new ControllersDbContext(config.ProcessID, config.DBConnections.ControllersConnectionString, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.DatabaseConnectionTries, config.DelayAfterDatabaseError);
            OLAP = new OLAPDbContext(config.ProcessID, config.DBConnections.OLAPConnectionString, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.MaxReprocessNotificationDaysDiff, config.DatabaseConnectionTries, config.DelayAfterDatabaseError);
            Alerts = new AlertsDbContext(config.ProcessID, config.DBConnections.AlertsConnectionString, config.DatabaseTimeout, config.DatabaseTimeoutInterval, config.ParserType, config.MaxReprocessNotificationDaysDiff, config.DatabaseConnectionTries, config.DelayAfterDatabaseError);
        }

        public ArchiveDbContext Archive { get; }
        public SalesDbContext Sales { get; }
        public LaborDbContext Labor { get; }
        public ObjectsDbContext Objects { get; }
        public ControllersDbContext Controllers { get; }
        public CommunicationDbContext Communication { get; }
        public ReportsDbContext Reports { get; }
        public ApplicationsDbContext Applications { get; }
        public OLAPDbContext OLAP { get; }

        /// <summary>
        /// Tests only the communication database.
        /// </summary>
        public bool CheckCommunicationConnection()
        {
            return Communication.CheckConnection();
        }

        /// <summary>
        /// Objects runs first with its final flag true, then Labor, Sales, Reports and Applications
        /// follow, and SetDictionaries runs only after all of them have written into the
        /// repository.
        /// </summary>
        public void UpdateRepository(Repository repository, string identificationNumber, string identificationPrefix)
        {
            this.Objects.UpdateRepository(repository,identificationNumber, identificationPrefix, true);
            Labor.UpdateRepository(repository);
            Sales.UpdateRepository(repository);
            Reports.UpdateRepository(repository);
            Applications.UpdateRepository(repository);
            repository.DictionaryStorage.LanguageDictionaryStorageFactory.SetDictionaries();
        }

        public void UpdateLocationsByIDs(Repository repository, ParserType parserType, string identificationNumber, string identificationPrefix, List<long> missingLocationsIDs)
        {
            this.Objects.UpdateLocationsByIDs(repository, parserType, identificationNumber, identificationPrefix, missingLocationsIDs);
        }

        /// <summary>
        /// Refreshes only the Objects data, with the flag false; the other contexts and
        /// SetDictionaries are skipped.
        /// </summary>
        public void UpdateRepositoryObjects(Repository repository, ParserType parserType, string identificationNumber, string identificationPrefix)
        {
            this.Objects.UpdateRepository(repository, identificationNumber, identificationPrefix, false);
        }

        /// <summary>
        /// Service versions come from the controllers database.
        /// </summary>
        public List<ServiceDetails> LoadServicesVersion()
        {
            return Controllers.LoadServicesVersion();
        }
    }
}
