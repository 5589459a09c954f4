/*
 * Sets up table-change notifiers on one or more SQL Server instances and republishes each detected
 * row change as a typed event through a shared event aggregator. InitializeNotifiers copies the
 * configured elements and reduces their connections to one per server. It then runs broker, agent,
 * transfer-job and tracked-table checks, builds a notifier for each element still marked
 * CanBeCreated, and starts a dump file watcher. The checks reach CreateNotifiers only through each
 * element's CanBeCreated flag: broker and table failures clear it, while agent and job problems
 * are only logged. StartNotifiers, StopNotifiers and RestartNotifiers act on the list
 * CreateNotifiers fills, and each change event becomes one DBChange per affected row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using PrisaZa.DataCaptureNotifications;
using PrisaZa.DataCaptureNotifications.Model;
using PrisaZa.DataCaptureNotifications.Notifiers;
using PrisaZa.EventBasedCommunication;
using PrisaZa.BriteFen.Database;
using PrisaZa.BriteFen.Database.Notifications;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using Dapper;

namespace PrisaZa.DatabaseNotifications
{
    public class DBNotificationManager
    {

        /// <summary>
        /// Shared singleton, so subscribers elsewhere receive the ChangeX events published here.
        /// </summary>
        private EventAggregator eventAggregator = EventAggregator.Instance;
        private RepositoryDumpManager RepositoryDumpManager = new RepositoryDumpManager();
        protected readonly ILogging logger = MainLogger.GetLogger;
        /// <summary>
        /// Filled by CreateNotifiers and walked by StartNotifiers, StopNotifiers and
        /// RestartNotifiers; it stays empty until CreateNotifiers runs.
        /// </summary>
        private List<ArchiveTableNotifier> notifiersList = new List<ArchiveTableNotifier>();
        /// <summary>
        /// One server-level builder per distinct DataSource, with Initial Catalog removed, used by
        /// every verification query.
        /// </summary>
        private List<SqlConnectionStringBuilder> uniqueConnectionStrings = new List<SqlConnectionStringBuilder>();
        private List<DBNotificationElement> notificationsElemList = new List<DBNotificationElement>();
        /// <summary>
        /// Database whose broker flag is checked and which becomes the Initial Catalog when the
        /// tracked-table list is read.
        /// </summary>
        private const string ARCHIVE_CATALOG = "EZ360Archive";

        /// <summary>
        /// Bracketed identity column names, each handed to the notifier of the matching table type.
        /// </summary>
        private const string DISCOUNT_IDENTIFICATION = "[DiscountId]";
        private const string EMPLOYEE_IDENTIFICATION = "[EmployeeId]";
        private const string LOCATION_IDENTIFICATION = "[LocationId]";
        private const string PAYMENT_IDENTIFICATION = "[PaymentId]";
        private const string PRODUCT_IDENTIFICATION = "[ProductId]";
        private const string REGISTER_IDENTIFICATION = "[RegisterId]";
        private const string TAX_IDENTIFICATION = "[TaxId]";
        private const string CAMERA_IDENTIFICATION = "[CameraId]";
        private const string SERVICE_VERSION_IDENTIFICATION = "[ControllerServiceID]";



        /// <summary>
        /// Order matters: the unique connections must exist before any check runs, and the broker
        /// and table checks must clear CanBeCreated before CreateNotifiers reads it.
        /// </summary>
        public void InitializeNotifiers(List<DBNotificationElement> notificationsList)
        {
            // Save notification elements (eg: type, connection info)
            notificationsElemList = notificationsList.Select(elem => (DBNotificationElement)elem.Clone()).ToList();

            // Save each unique server connection string to use later
            this.SetUniqueConnectionStrings(notificationsList);

            // Verify Brokers are enabled on all servers. THE SERVICE WON'T WORK IF BROKER IS NOT ENABLED
            this.logger.Information("Veryfing DBs Brokers statuses.");
            // A server without an enabled broker has all of its elements excluded from notifier
            // creation.
            this.VerifyBrokersStatus();
            this.logger.Information("Brokers verification ended.");

            // Verify Agent is working on all servers
            this.logger.Information("Veryfing DBs Agents statuses.");
            // Only logs the agent state; no element is excluded here.
            this.VerifyAgentsStatus();
            this.logger.Information("Agents verification ended.");

            // Verify Job for Data Transfer is running
            this.logger.Information("Veryfing Transfer Data Jobs statuses.");
            // Also log-only; a missing or disabled job does not stop notifiers from being created.
            this.VerifyTransferDataJob();
            this.logger.Information("Data transfer job verification ended.");

            // Verify if tables to be tracked are enabled for notifications. THE SERVICE WON'T WORK FOR THE NOTIFIER THAT ISN'T CONFIGURED
            this.logger.Information("Veryfing DBs tables.");
            // Excludes any element whose table is not in the archive's tracked list for its
            // server.
            this.VerifyTablesStatus();
            this.logger.Information("Tables verification ended.");

            // Finally create notifications based on enabled brokers and if tables are enabled
            this.CreateNotifiers();

            this.RepositoryDumpManager.StartFileWatcher();
        }

        public void CreateNotifiers()
        {
            // Reset to null for each element so an unknown type cannot reuse the previous
            // element's notifier.
            ArchiveTableNotifier notifier = null;

            //Create a Notifier(based on where the present notification is, in each server) for each type of DB change.
            foreach (DBNotificationElement element in this.notificationsElemList)
            {
                // Elements cleared by the broker or table checks get no notifier.
                if (!element.CanBeCreated)
                    continue;

                notifier = null;

                // Each type picks the event class that PublishChange will create and the identity
                // column the notifier reads.
                switch (element.Type)
                {
                    case DBNotificationType.DISCOUNT:
                        notifier = this.CreateNotifier<ChangeDiscount>(element.ConnectionStringInfo, element.Type, DISCOUNT_IDENTIFICATION);
                        break;

                    case DBNotificationType.EMPLOYEE:
                        notifier = this.CreateNotifier<ChangeEmployee>(element.ConnectionStringInfo, element.Type, EMPLOYEE_IDENTIFICATION);
                        break;

                    case DBNotificationType.LOCATION:
                        notifier = this.CreateNotifier<ChangeLocation>(element.ConnectionStringInfo, element.Type, LOCATION_IDENTIFICATION);
                        break;

                    case DBNotificationType.PAYMENT:
                        notifier = this.CreateNotifier<ChangePayment>(element.ConnectionStringInfo, element.Type, PAYMENT_IDENTIFICATION);
                        break;

                    case DBNotificationType.PRODUCT:
                        notifier = this.CreateNotifier<ChangeProduct>(element.ConnectionStringInfo, element.Type, PRODUCT_IDENTIFICATION);
                        break;

                    case DBNotificationType.REGISTER:
                        notifier = this.CreateNotifier<ChangeRegister>(element.ConnectionStringInfo, element.Type, REGISTER_IDENTIFICATION);
                        break;

                    case DBNotificationType.TAX:
                        notifier = this.CreateNotifier<ChangeTax>(element.ConnectionStringInfo, element.Type, TAX_IDENTIFICATION);
                        break;

                    case DBNotificationType.CAMERA:
                        notifier = this.CreateNotifier<ChangeCamera>(element.ConnectionStringInfo, element.Type, CAMERA_IDENTIFICATION);
                        break;

                    case DBNotificationType.SERVICE_VERSION:
                        notifier = this.CreateNotifier<ChangeServiceVersion>(element.ConnectionStringInfo, element.Type, SERVICE_VERSION_IDENTIFICATION);
                        break;

                    // Unknown types are logged and skipped, leaving notifier null so nothing is
                    // added.
                    default:
                        this.logger.Warning($"Request for notifier of unknown type: {element.Type} on {element.ConnectionStringInfo.DataSource}.");
                        break;
                }

                if (notifier != null && element.CanBeCreated)
                {
                    this.notifiersList.Add(notifier);
                }
            }
        }

        /// <summary>
        /// Builds a notifier for the table mapped to notificationType and wires its events: a
        /// change becomes published T events tagged with the server name, and any error restarts
        /// the notifier.
        /// </summary>
        private ArchiveTableNotifier CreateNotifier<T>(SqlConnectionStringBuilder connectionStringInfo, DBNotificationType notificationType, string identityColumnName)
            where T : class, IDBChange
        {
            // The table name comes from NotificationTableTypesDictionary, which returns null for
            // types it does not map.
            ArchiveTableNotifier notifier = new ArchiveTableNotifier(connectionStringInfo.ToString(), NotificationTableTypesDictionary.GetFullTableName(notificationType), identityColumnName, null);
            notifier.Change += (object sender, IdentityChangeArgs e) =>
            {
                // The lambda captures notifier and connectionStringInfo, so each event is tagged
                // with the server and table of the notifier that raised it.
                this.PublishChange<T>(e, connectionStringInfo.DataSource, notifier.TableName);
            };
            notifier.Error += (object sender, NotifierExceptionEventArgs e) =>
            {
                // Recovery is a restart of the same notifier; the error itself is not logged here.
                notifier.Restart();
            };

            this.logger.Information($"Notifier from {connectionStringInfo.DataSource} on {notificationType.ToString()}s created.");

            return notifier;
        }

        /// <summary>
        /// Publishes one event of type T per row action in e, in the order GetChanges yields them.
        /// </summary>
        private void PublishChange<T>(IdentityChangeArgs e, string dataSource, string tableName)
            where T : class, IDBChange
        {
            foreach (T change in this.GetChanges<T>(e, dataSource, tableName))
            {
                this.eventAggregator.Publish<T>(change);
            }
        }

        /// <summary>
        /// Lazily turns each identity action into a T instance carrying server, table, time,
        /// operation, row id and changed columns.
        /// </summary>
        private IEnumerable<T> GetChanges<T>(IdentityChangeArgs e, string dataSource, string tableName)
            where T : class, IDBChange
        {
            foreach (var identityChange in e.IdentityActions)
            {
                // T must derive from DBChange and have a parameterless constructor; otherwise the
                // cast or the creation throws.
                DBChange publishedEvent = (DBChange)Activator.CreateInstance(typeof(T));
                publishedEvent.DataSource = dataSource;
                publishedEvent.FullTableName = tableName;
                publishedEvent.Time = identityChange.OperationDate;
                publishedEvent.Operation = this.ConvertToDBOperation(identityChange.Operation);

                publishedEvent.ID = identityChange.Identity;

                // Empty entries are dropped, so "Name,,Price," yields ["Name", "Price"]; a null
                // ModifiedColumns leaves Columns null.
                publishedEvent.Columns = identityChange.ModifiedColumns?.Split(',').Where(x => x.Length > 0).ToList();
                yield return publishedEvent as T;
            }
        }

        /// <summary>
        /// Starts every notifier, then blocks the calling thread, polling the token once a second
        /// until it is cancelled.
        /// </summary>
        public bool StartNotifiers(CancellationToken token)
        {
            foreach (ArchiveTableNotifier notifier in this.notifiersList)
            {
                notifier.Start();
            }

            while (!token.IsCancellationRequested)
            {
                Thread.Sleep(1000);
            }

            // The loop exits only after cancellation, so this branch is taken and false is
            // returned.
            if (token.IsCancellationRequested)
            {
                return false;
            }

            return true;
        }

        public void StopNotifiers()
        {
            // The dump file watcher is stopped before any notifier.
            this.RepositoryDumpManager.StopFileWatcher();

            foreach (ArchiveTableNotifier notifier in this.notifiersList)
            {
                try
                {
                    // An exception from one notifier is discarded so the remaining notifiers are
                    // still stopped.
                    notifier.Stop();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Restarts every notifier in creation order; an exception from one stops the rest from
        /// restarting.
        /// </summary>
        public void RestartNotifiers()
        {
            foreach (ArchiveTableNotifier notifier in this.notifiersList)
            {
                notifier.Restart();
            }
        }

        /// <summary>
        /// Any code other than I, U or D maps to DBOperation.UNKNOWN.
        /// </summary>
        private DBOperation ConvertToDBOperation(char c)
        {
            DBOperation operation = DBOperation.UNKNOWN;

            switch (c)
            {
                case 'I':
                    operation = DBOperation.INSERT;
                    break;

                case 'U':
                    operation = DBOperation.UPDATE;
                    break;

                case 'D':
                    operation = DBOperation.DELETE;
                    break;
            }

            return operation;
        }

        #region Verification methods

        /// <summary>
        /// Reports the SQL Server Agent service state on each server; outcomes are only logged.
        /// </summary>
        private void VerifyAgentsStatus()
        {
            if (this.uniqueConnectionStrings.Any())
            {
                foreach (SqlConnectionStringBuilder group in this.uniqueConnectionStrings)
                {
                    try
                    {
                        // xp_servicecontrol writes its status text into the table variable, and
                        // only the exact text 'Running.' counts as running.
                        bool agentRunningResult = QuerySingle<bool>(group.ConnectionString, @"DECLARE
    @Temp table
    (
        [Result] varchar(255)
    );

INSERT INTO	@Temp ( [Result] )
EXEC [master].[dbo].[xp_servicecontrol] 'QUERYSTATE', 'SQLSERVERAGENT';

    SELECT TOP( 1 )
        CAST( CASE WHEN [Result] = 'Running.' THEN 1 ELSE 0 END AS bit )
    FROM
        @Temp
;");

                        if (agentRunningResult)
                        {
                            this.logger.Information($"Agent is working on server: {group.DataSource}.");
                        }
                        else
                        {
                            this.logger.Warning($"Agent is not working on server: {group.DataSource}.");
                        }
                    }
                    catch (Exception e)
                    {
                        this.logger.Error($"Agent is not working on server: {group.DataSource}. Error: {e.Message}.");
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the archive database has its broker enabled on each server; on false or
        /// on any query error, every element on that server is marked not creatable.
        /// </summary>
        private void VerifyBrokersStatus()
        {
            if (this.uniqueConnectionStrings.Any())
            {
                foreach (SqlConnectionStringBuilder group in this.uniqueConnectionStrings)
                {
                    try
                    {
                        // PARSENAME(@Database, 1) takes the last part of the name; TOP(1) keeps
                        // the result to at most one row, and zero rows makes QuerySingle throw,
                        // which leads to the catch path.
                        bool notificationsResult = QuerySingle<bool>(group.ConnectionString, @"
SELECT TOP( 1 )
    [is_broker_enabled]
FROM
    [master].[sys].[databases]
WHERE
    [name] = PARSENAME( @Database, 1 )
;",
                            new { Database = ARCHIVE_CATALOG });
                        if (notificationsResult)
                        {
                            this.logger.Information($"Broker enabled on server: {group.DataSource}.");
                        }
                        else
                        {
                            this.logger.Error($"Broker not enabled on server:  {group.DataSource}.");

                            // Elements are matched to the server by exact DataSource string.
                            foreach (DBNotificationElement elem in notificationsElemList)
                            {
                                if (elem.ConnectionStringInfo.DataSource == group.DataSource)
                                {
                                    elem.CanBeCreated = false;
                                }
                            }

                            this.logger.Warning($"Notifiers on server {group.DataSource} won't be created.");
                            
                        }
                    }
                    catch (Exception e)
                    {
                        this.logger.Error($"Broker not enabled on server:  {group.DataSource}. Error: {e.Message}.");

                        foreach (DBNotificationElement elem in notificationsElemList)
                        {
                            if (elem.ConnectionStringInfo.DataSource == group.DataSource)
                            {
                                elem.CanBeCreated = false;
                            }
                        }

                        this.logger.Warning($"Notifiers on server {group.DataSource} won't be created.");
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether an enabled job whose name starts with the data-transfer prefix exists on
        /// each server; the result is only logged.
        /// </summary>
        private void VerifyTransferDataJob()
        {
            if (this.uniqueConnectionStrings.Any())
            {
                foreach (SqlConnectionStringBuilder group in this.uniqueConnectionStrings)
                {
                    try
                    {
                        // Always returns one row, 1 or 0, so QuerySingle does not fail for lack of
                        // rows.
                        bool transferJobResult = QuerySingle<bool>(group.ConnectionString, @"
IF EXISTS
(
    SELECT 1
    FROM msdb.dbo.sysjobs AS sj 
        INNER JOIN [msdb].[dbo].[syscategories] AS sc ON sj.[category_id] = sc.[category_id]
    WHERE sj.name LIKE 'CDC.EZ360ARCHIVE_DataTransfer%' AND sj.enabled = 1
)
BEGIN
    SELECT 1 AS result
END
ELSE
BEGIN
    SELECT 0 AS result
END
;");

                        if (transferJobResult)
                        {
                            this.logger.Information($"Transfer data job works on server: {group.DataSource}.");
                        }
                        else
                        {
                            this.logger.Warning($"Transfer data job not working on server: {group.DataSource}.");
                        }
                    }
                    catch (Exception e)
                    {
                        this.logger.Warning($"Transfer data job not working on server: {group.DataSource}. Error: {e.Message}.");
                    }
                }
            }
        }

        /// <summary>
        /// For each server, compares the configured tables against the archive's tracked tables and
        /// clears CanBeCreated for elements whose table is missing; does nothing if either list is
        /// empty.
        /// </summary>
        private void VerifyTablesStatus()
        {
            if (this.notificationsElemList.Any() && this.uniqueConnectionStrings.Any())
            {
                foreach (SqlConnectionStringBuilder group in this.uniqueConnectionStrings)
                {
                    // The catalog is set only long enough to build the manager's connection string
                    // and is removed right after, so the shared builder stays server-level for the
                    // other checks.
                    group.InitialCatalog = ARCHIVE_CATALOG;
                    ArchivizationManager manager = new ArchivizationManager(group.ToString());
                    group.Remove("Initial Catalog");

                    IList<ArchiveObjectInfo> archiveObjects = manager.GetTrackedTables();
                    if (archiveObjects != null)
                    {
                        foreach (DBNotificationElement elem in this.notificationsElemList.Where(x => x.ConnectionStringInfo.DataSource == group.DataSource))
                        {
                            // Names are compared without regard to case, so
                            // "[ez360sales].[discount].[discounts]" matches the Discount table.
                            if (!archiveObjects.Any(x => string.Equals(x.DatabaseSchemaTableName, NotificationTableTypesDictionary.GetFullTableName(elem.Type), StringComparison.OrdinalIgnoreCase)))
                            {
                                elem.CanBeCreated = false;
                                this.logger.Error($"{NotificationTableTypesDictionary.GetFullTableName(elem.Type)} table is not configured correctly on server: {group.DataSource}.");
                            }
                            else
                            {
                                this.logger.Information($"{NotificationTableTypesDictionary.GetFullTableName(elem.Type)} table is configured correctly on server: {group.DataSource}.");
                            }
                        }
                    }
                    else
                    {
                        // When the tracked list cannot be read, every element on this server is
                        // excluded.
                        this.notificationsElemList.Where(x => x.ConnectionStringInfo.DataSource == group.DataSource).ToList().ForEach(x => x.CanBeCreated = false);
                        this.logger.Error($"Can't verify notified tables status on server: {group.DataSource}.");
                    }
                }
            }
        }

        #endregion Verification methods

        #region DB connections methods
        /// <summary>
        /// Opens a fresh connection per call; Dapper's QuerySingle throws unless the command
        /// returns exactly one row.
        /// </summary>
        public static T QuerySingle<T>(string connectionString, string sqlCommand, object parameters = null)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                return connection.QuerySingle<T>(sqlCommand, parameters);
            }
        }

        /// <summary>
        /// Removes Initial Catalog from each element's builder and keeps the first builder per
        /// DataSource; elements on servers "A", "A" and "B" give two entries.
        /// </summary>
        private void SetUniqueConnectionStrings(List<DBNotificationElement> notificationsList)
        {
            List<SqlConnectionStringBuilder> copyStrings = new List<SqlConnectionStringBuilder>();
            foreach (DBNotificationElement elem in notificationsList)
            {
                elem.ConnectionStringInfo.Remove("Initial Catalog");
                copyStrings.Add(elem.ConnectionStringInfo);
            }

            // Grouping uses exact string equality on DataSource, so names differing only in case
            // count as separate servers.
            this.uniqueConnectionStrings = copyStrings.GroupBy(x => x.DataSource).Select(s => s.First()).ToList();
        }
        #endregion DB connections methods
    }
}
