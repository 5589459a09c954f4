/*
 * Runs the same SqlDependency cycle as SimpleQueryChangeNotifier, with a table name for logging
 * and this library's enums for reporting. After any notification other than a failed subscription,
 * the dependency is re-created. Change is then raised only for insert, update, delete or merge.
 * Stop also removes every Change handler, so they must be attached again after a restart.
 */
using System;
using System.Data.SqlClient;
using System.Security.Permissions;
using PrisaZa.DataCaptureNotifications.Logging;
using PrisaZa.DataCaptureNotifications.Model;

namespace PrisaZa.DataCaptureNotifications
{
    public class QueryChangeNotifier : IDisposable
    {
        private readonly string _connectionString;
        private readonly string _commandText;
        private readonly string _tableName;

        private SqlConnection _con;
        private SqlCommand _cmd;
        private SqlDependency _dependency;

        /// <summary>
        /// Shared by all instances, so Stop calls across notifiers run one at a time.
        /// </summary>
        private static readonly object obj = new object();

        public event EventHandler<ChangeEventArgs> Change;

        public event EventHandler<UnhandledExceptionEventArgs> Error;

        public QueryChangeNotifier(string connectionString, string commandText, string tableName)
        {
            _connectionString = connectionString;
            _commandText = commandText;
            _tableName = tableName;
        }

        public bool Start()
        {
            this.Log(LogLevel.Debug, () => $"Table: {_tableName ?? "<unknown>"}. Query notifier started");

            // Nothing is caught here. After a failure, any fields already assigned are left for
            // Stop to release.
            new SqlClientPermission(PermissionState.Unrestricted).Demand();
            // False only means a listener for this connection string was already running.
            var started = SqlDependency.Start(_connectionString);
            _con = new SqlConnection(_connectionString);
            _con.Open();
            _cmd = _con.CreateCommand();
            _cmd.CommandText = _commandText;
            _Setup(true);
            return started;
        }

        public bool Stop()
        {
            this.Log(LogLevel.Debug, () => $"Table: {_tableName ?? "<unknown>"}. Query notifier stopped");

            lock (obj)
            {
                var stoped = false;

                if (_cmd != null) { _cmd.Notification = null; _cmd.Dispose(); _cmd = null; }
                if (_con != null) { _con.Close(); _con = null; }
                if (_dependency != null) { stoped = SqlDependency.Stop(_connectionString); _dependency.OnChange -= _OnChange; _dependency = null; }

                Change = null;

                return stoped;
            }
        }

        /// <summary>
        /// With initial true there is no earlier dependency to detach. Later calls drop the used-up
        /// one, attach a fresh dependency and execute the command, which registers the new
        /// subscription.
        /// </summary>
        private void _Setup(bool initial)
        {
            if (!initial)
            {
                _dependency.OnChange -= _OnChange;
            }

            _cmd.Notification = null;
            _dependency = new SqlDependency(_cmd);
            _dependency.OnChange += _OnChange;
            _cmd.ExecuteScalar();
        }

        private void _OnChange(object sender, SqlNotificationEventArgs e)
        {
            // The names are looked up inside the delegate, so this work happens only when Trace is
            // enabled. A value with no name in these enums prints as empty.
            this.Log(LogLevel.Trace, () =>
            {
                var info = Enum.GetName(typeof(ChangeInfo), (int)e.Info);
                var source = Enum.GetName(typeof(ChangeSource), (int)e.Source);
                var type = Enum.GetName(typeof(ChangeType), (int)e.Type);
                return $"Table:{_tableName ?? "<unknown>"}. Info: {info}. Source: {source}. Type: {type}.";
            });

            try
            {
                // A rejected subscription would be rejected again, so it is not renewed.
                if (e.Type == SqlNotificationType.Subscribe)
                {
                    throw new InvalidOperationException($"Table: {_tableName ?? "<unknown>"}. Query notification subscription failed: {e.Info}.");
                }

                // Each SqlDependency fires once, so the subscription is renewed before handlers
                // run, whatever the notification says.
                _Setup(false);

                // Plain integer casts, valid because the numbering is shared. For example,
                // SqlNotificationInfo.Merge (16) becomes ChangeInfo.Merge.
                var info = (ChangeInfo)e.Info;
                var source = (ChangeSource)e.Source;
                var type = (ChangeType)e.Type;

                if (info == ChangeInfo.Insert || info == ChangeInfo.Update || info == ChangeInfo.Delete || info == ChangeInfo.Merge)
                {
                    Change?.Invoke(sender, new ChangeEventArgs(info, source, type));
                }
            }
            catch (Exception ex)
            {
                this.Log(LogLevel.Error, () => $"{ex.ToString()}");
                Stop();
                // Stop has already cleared Change, so only Error handlers learn of the failure.
                Error?.Invoke(sender, new UnhandledExceptionEventArgs(ex, true));
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
