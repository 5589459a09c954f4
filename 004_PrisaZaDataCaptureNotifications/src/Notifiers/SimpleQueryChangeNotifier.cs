/*
 * Watches one SQL query through SqlDependency and raises Change with the raw SqlNotificationInfo
 * when rows are updated or deleted. Start starts the listener and opens a connection kept for the
 * notifier's lifetime. It then attaches a dependency to the command and executes it. Each
 * notification uses up its subscription, so _OnChange subscribes again before raising anything. A
 * failure stops the notifier and raises Error.
 */
using System;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Security.Permissions;
using PrisaZa.DataCaptureNotifications.Logging;

namespace PrisaZa.DataCaptureNotifications.Notifiers
{
    public class SimpleQueryChangeNotifier : IDisposable
    {
        #region Fields

        private readonly string _connectionString;
        private readonly string _commandText;

        private SqlConnection _con;
        private SqlCommand _cmd;
        private SqlDependency _dependency;

        /// <summary>
        /// Static, so Stop calls on every instance of this class share one lock and run one at a
        /// time.
        /// </summary>
        private static readonly object obj = new object();

        #endregion //Fields

        #region Events

        public event EventHandler<SqlNotificationInfo> Change;

        public event EventHandler<UnhandledExceptionEventArgs> Error;

        #endregion //Events

        #region Constructor

        public SimpleQueryChangeNotifier(string connectionString, string commandText)
        {
            _connectionString = connectionString;
            _commandText = commandText;
        }

        #endregion //Constructor

        #region Methods (public)

        public bool Start()
        {
            this.Log(LogLevel.Debug, () => $"Simple query notifier started");

            var started = false;
            try
            {
                new SqlClientPermission(PermissionState.Unrestricted).Demand();
                // Returns false when a listener for this connection string is already running, so
                // false here is not a failure.
                started = SqlDependency.Start(_connectionString);
                _con = new SqlConnection(_connectionString);
                _con.Open();
                _cmd = _con.CreateCommand();
                _cmd.CommandText = _commandText;
                // A dependency can only be attached to a command that has no notification request,
                // so the request is cleared first.
                _cmd.Notification = null;
                _dependency = new SqlDependency(_cmd);
                _dependency.OnChange += _OnChange;
                // Executing the command is what registers the subscription; the scalar value is
                // discarded.
                _cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                // The exception reaches the caller. Fields assigned before the failure stay set
                // until Stop clears them.
                throw ex;
            }

            return started;
        }

        public bool Stop()
        {
            this.Log(LogLevel.Debug, () => $"Simple query notifier stopped");

            lock (obj)
            {
                var stoped = false;

                if (_cmd != null) { _cmd.Notification = null; _cmd.Dispose(); _cmd = null; }
                if (_con != null) { _con.Close(); _con = null; }
                // The result stays false unless a dependency was attached, so a second Stop
                // returns false.
                if (_dependency != null) { stoped = SqlDependency.Stop(_connectionString); _dependency.OnChange -= _OnChange; _dependency = null; }

                return stoped;
            }
        }

        /// <summary>
        /// Drops the used-up dependency and subscribes again with the same command. This needs the
        /// connection opened in Start to still be open.
        /// </summary>
        private void _ReSetup()
        {
            _dependency.OnChange -= _OnChange;
            _cmd.Notification = null;
            _dependency = new SqlDependency(_cmd);
            _dependency.OnChange += _OnChange;
            _cmd.ExecuteScalar();
        }

        #endregion //Methods (public)

        #region Methods (private)

        private void _OnChange(object sender, SqlNotificationEventArgs e)
        {
            try
            {
                // A rejected subscription would be rejected again, so it is not renewed.
                if (e.Type == SqlNotificationType.Subscribe)
                {
                    throw new InvalidOperationException($"Query notification subscription failed: {e.Info}.");
                }

                var info = e.Info;
                // Only update and delete are raised; before raising one, the dependency is
                // re-created, so further changes are reported.
                if (info == SqlNotificationInfo.Update || info == SqlNotificationInfo.Delete)
                {
                    _ReSetup();
                    this.Log(LogLevel.Debug, () => $"{string.Format("Change: {0}", e.Info.ToString())}");
                    Change?.Invoke(sender, e.Info);
                }
                else
                {
                    _ReSetup();
                }
            }
            catch (Exception ex)
            {
                this.Log(LogLevel.Error, () => $"{ex.ToString()}");
                Stop();
                // Raised after Stop has released everything, so a handler must call Start to
                // resume watching.
                Error?.Invoke(sender, new UnhandledExceptionEventArgs(ex, true));
            }
        }

        #endregion //Methods (private)

        #region IDisposable

        public void Dispose()
        {
            Stop();
            // Only Change handlers are cleared; Error handlers stay attached.
            Change = null;
        }

        #endregion //IDisposable
    }
}
