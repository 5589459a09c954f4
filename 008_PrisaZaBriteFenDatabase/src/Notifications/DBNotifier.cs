/*
 * Watches a set of tables for data changes and republishes what it finds through its own events.
 * Tables are registered first with AddNotifiedTable or AddNotifiedTables. Start then checks the
 * SQL Server Agent per server, Service Broker per database and each table's tracking setup, and
 * builds and starts one TableNotifier per table. Change and error events from each TableNotifier
 * are forwarded to this object's subscribers. While running, regaining network availability
 * restarts every notifier, and Stop or Dispose stops, unhooks and disposes them.
 */
using PrisaZa.DataCaptureNotifications;
using PrisaZa.DataCaptureNotifications.Model;
using PrisaZa.DataCaptureNotifications.Notifiers;
using PrisaZa.BriteFen.Database.Events;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;

namespace PrisaZa.BriteFen.Database.Notifications
{
    [Obsolete]
    public class DBNotifier: IDBNotification, IDisposable
    {
        public event EventHandler<DBNotificationChangeEventArgs> ChangeNotification;
        public event EventHandler<DBErrorNotificationEventArgs> ErrorNotification;
        public event EventHandler<DBAgentNotificationEventArgs> AgentNotification;
        public event EventHandler<DBBrokerNotificationEventArgs> BrokerNotification;

        /// <summary>
        /// Shared logger taken from MainLogger; each lifecycle step and each notifier outcome is
        /// written here.
        /// </summary>
        private readonly ILogging logger = MainLogger.GetLogger;

        /// <summary>
        /// Registered tables, deduplicated by connection string, database, schema and table. Start
        /// reads this list to build notifiers, and Stop reads it to find the notifiers to remove.
        /// </summary>
        private IList<NotifiedTable> tables = new List<NotifiedTable>();
        /// <summary>
        /// One TableNotifier per registered table, matched to its table by the same four keys used
        /// for deduplication.
        /// </summary>
        private IList<TableNotifier> notifiers = new List<TableNotifier>();
        
        public DBNotifier(long processID, ParserType parserType, string connectionString)
        {
            ProcessID = processID;
            ParserType = parserType;
            ConnectionString = connectionString;
        }
        /// <summary>
        /// Managed cleanup is just Stop. A second Dispose runs Stop again, but RemoveNotifiers then
        /// finds no matching notifiers, so nothing is disposed twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void AddNotifiedTable(NotifiedTable table)
        {
            AddNotifiedTables(new List<NotifiedTable>() { table });
        }
        /// <summary>
        /// A table whose connection string, database, schema and table all equal an existing entry
        /// is skipped, even if its column or filter differ. Two calls that register the same table
        /// therefore keep only the first.
        /// </summary>
        public void AddNotifiedTables(IEnumerable<NotifiedTable> tables)
        {
            foreach (var t in tables)
            {
                if (this.tables.None(x => x.ConnectionString == t.ConnectionString && x.Database == t.Database && x.Schema == t.Schema && x.Table == t.Table))
                {
                    this.tables.Add(t);
                }
            }
        }

        /// <summary>
        /// The checks only report results through events and logs, and a failure does not stop the
        /// notifiers from being created. Calling Start again adds notifiers only for tables
        /// registered since, and already-enabled notifiers are not started twice.
        /// </summary>
        public void Start()
        {
            logger.Information("Starting.");

            VerifyAgentsStatus();
            VerifyBrokersStatus();
            VerifyTablesStatus();

            CreateNotifiers();
            StartNotifiers();

            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

            logger.Information("Started.");
        }
        public void Stop()
        {
            logger.Information("Stopping.");

            // The network handler is removed before teardown, so a restart cannot run on notifiers
            // that are being stopped and disposed.
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;

            // Notifiers are stopped before removal because RemoveNotifiers disposes them and
            // detaches their event handlers.
            StopNotifiers();
            RemoveNotifiers();

            logger.Information("Stopped.");
        }

        public long ProcessID { get; }
        public ParserType ParserType { get; }
        public string ConnectionString { get; }


        private void CreateNotifiers()
        {
            // Tables that already have a matching notifier are skipped, so repeated Start calls
            // build no duplicates.
            foreach (var t in tables)
            {
                if (notifiers.None(x => x.ConnectionString == t.ConnectionString && x.Database == t.Database && x.Schema == t.Schema && x.Table == t.Table))
                {
                    var tableNotifier = new TableNotifier(ProcessID, ParserType, t);
                    tableNotifier.ChangeNotification += NotifierChangeNotification;
                    tableNotifier.ErrorNotification += NotifierErrorNotyfication;

                    lock (notifiers)
                    {
                        notifiers.Add(tableNotifier);
                    }

                    logger.Information($"Notification added: {tableNotifier.FullTableName}.");
                }
            }
        }
        private void RemoveNotifiers()
        {
            // The loop walks the table list and not the notifier list, so removing from notifiers
            // inside the loop is allowed.
            foreach (var t in tables)
            {
                var notifier = notifiers.FirstOrDefault(x => x.ConnectionString == t.ConnectionString && x.Database == t.Database && x.Schema == t.Schema && x.Table == t.Table);
                if (notifier != null)
                {
                    logger.Information($"Notification removed: {notifier.FullTableName}.");

                    lock (notifiers)
                    {
                        notifiers.Remove(notifier);
                    }

                    notifier.ChangeNotification -= NotifierChangeNotification;
                    notifier.ErrorNotification -= NotifierErrorNotyfication;

                    notifier.Dispose();
                    // Only the local reference is cleared; the notifier itself has already left
                    // the list.
                    notifier = null;
                }
            }
        }
        /// <summary>
        /// A notifier that fails to start does not stop the others. TableNotifier.Start has already
        /// raised its exception through ErrorNotification, so only the outcome is logged here.
        /// </summary>
        private void StartNotifiers()
        {
            foreach (var n in notifiers)
            {
                if (n.Start())
                {
                    logger.Information($"Notification started: {n.FullTableName}.");
                }
                else
                {
                    logger.Error($"Notification not started: {n.FullTableName}.");
                }
            }
        }
        private void StopNotifiers()
        {
            foreach (var n in notifiers)
            {
                if (n.Stop())
                {
                    logger.Information($"Notification stopped: {n.FullTableName}.");
                }
                else
                {
                    logger.Error($"Notification stopped (with error): {n.FullTableName}.");
                }
            }
        }
        private void RestartNotifiers()
        {
            foreach (var n in notifiers)
            {
                if (n.Restart())
                {
                    logger.Information($"Notification restarted: {n.FullTableName}.");
                }
                else
                {
                    logger.Error($"Notification restarted (with error): {n.FullTableName}.");
                }
            }
        }

        /// <summary>
        /// Tables are grouped by server (DataSource), and the agent is checked once per server
        /// using the first table's connection string. For example, three tables on one server in
        /// two databases lead to a single check.
        /// </summary>
        private void VerifyAgentsStatus()
        {
            if (tables.Any())
            {
                var connectionStrings = tables
                    .Select(x => new SqlConnectionStringBuilder(x.ConnectionString))
                    .GroupBy(x => x.DataSource)
                    .Select(s => s.First().ConnectionString)
                    .ToArray();

                foreach (var cs in connectionStrings)
                {
                    try
                    {
                        // xp_servicecontrol writes the agent state as text into the table
                        // variable. Only the exact text 'Running.' becomes 1, and any other state
                        // becomes 0.
                        if (DB.Execute(cs, @"DECLARE
	@Temp table
	(
		[Result] varchar(255)
	);

INSERT INTO	@Temp ( [Result] )
EXEC [master].[dbo].[xp_servicecontrol] 'QUERYSTATE', 'SQLSERVERAGENT';

SET	@Result =
    (
        SELECT TOP( 1 )
            CAST( CASE WHEN [Result] = 'Running.' THEN 1 ELSE 0 END AS bit )
        FROM
            @Temp
    );", PARAMS.SERVICES.AGENT_STATUS(), out object obj))
                        {
                            // The output is turned into a bool and sent with the connection string
                            // through AgentNotification. An exception during the check goes to
                            // ErrorNotification and the loop moves on to the next server.
                            var agentStatus = Convert.ToBoolean(obj);
                            AgentNotification?.Invoke(this, new DBAgentNotificationEventArgs(cs, agentStatus));
                        }
                    }
                    catch (Exception ex)
                    {
                        OnError(new DBErrorNotificationEventArgs(cs, ex));
                    }
                }
            }
        }
        /// <summary>
        /// The broker is checked once per distinct pair of connection string and database. The same
        /// database reached through two different connection strings is checked twice.
        /// </summary>
        private void VerifyBrokersStatus()
        {
            if (tables.Any())
            {
                var data = tables
                    .GroupBy(x => (x.ConnectionString, x.Database))
                    .Select(x => (x.Key.ConnectionString, x.Key.Database));

                foreach (var i in data)
                {
                    try
                    {
                        // PARSENAME(@Database, 1) keeps only the last part of the name, so a value
                        // such as [Sales] or srv.Sales still matches the plain name in
                        // sys.databases.
                        if (DB.Execute(i.ConnectionString, @"SET @Result = 
    (
        SELECT TOP( 1 )
            [is_broker_enabled]
        FROM
            [master].[sys].[databases]
        WHERE
            [name] = PARSENAME( @Database, 1 )
    );", PARAMS.SERVICES.BROKER_STATUS(i.Database), out object obj))
                        {
                            var brokerStatus = Convert.ToBoolean(obj);
                            BrokerNotification?.Invoke(this, new DBBrokerNotificationEventArgs(i.Database, i.ConnectionString, brokerStatus));
                        }
                    }
                    catch (Exception ex)
                    {
                        OnError(new DBErrorNotificationEventArgs(i.ConnectionString, ex));
                    }
                }
            }
        }
        private void VerifyTablesStatus()
        {
            if (tables.Any())
            {
                // Tracked tables are read through this object's own ConnectionString, not through
                // each table's connection string.
                var trackedTables = new ArchivizationManager(ConnectionString).GetTrackedTables();
                if (trackedTables != null)
                {
                    foreach (var t in tables)
                    {
                        // Names are compared without regard to case, so Sales.dbo.Orders matches
                        // SALES.DBO.ORDERS. The result is only logged and never stops the table
                        // from being watched.
                        if (trackedTables.None(x => string.Equals(x.DatabaseSchemaTableName, t.FullTableName, StringComparison.OrdinalIgnoreCase)))
                        {
                            logger.Error($"{t.FullTableName} table is not configured correctly.");
                        }
                        else
                        {
                            logger.Information($"{t.FullTableName} table is configured correctly.");
                        }
                    }
                }
                else
                {
                    logger.Error($"Can't verify notified tables status");
                }
            }
        }


        private void NotifierErrorNotyfication(object sender, DBErrorNotificationEventArgs e)
        {
            OnError(e);
        }
        private void NotifierChangeNotification(object sender, DBNotificationChangeEventArgs e)
        {
            ChangeNotification?.Invoke(this, e);
        }
        /// <summary>
        /// When the network comes back, every notifier is restarted. Losing the network only writes
        /// a log entry.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                logger.Error("Internet connection has been restored.");
                RestartNotifiers();
            }
            else
            {
                logger.Error("No internet connection.");
            }
        }

        /// <summary>
        /// Only DBErrorNotificationEventArgs is forwarded. Any other argument type, or null,
        /// reaches the default branch and throws NotSupportedException back to the caller.
        /// </summary>
        private void OnError(EventArgs e)
        {
            switch (e)
            {
                case DBErrorNotificationEventArgs drea: ErrorNotification?.Invoke(this, drea); break;
                default: throw new NotSupportedException($"{e?.GetType()}");
            }
        }
    }
}
