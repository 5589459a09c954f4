using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Database.Notifications;

namespace PrisaZa.BriteFen.Database.Events
{
    /// <summary>
    /// One batch of changes read from a notified table.
    /// </summary>
    public class DBNotificationChangeEventArgs : EventArgs
    {
        public DBNotificationChangeEventArgs(List<DBChange> changes)
        {
            Changes = changes;
        }

        public List<DBChange> Changes { get; }
    }

    /// <summary>
    /// A failure on one server, or on one table of it when Database and Table are given.
    /// </summary>
    public class DBErrorNotificationEventArgs : EventArgs
    {
        public DBErrorNotificationEventArgs(string connectionString, Exception exception)
            : this(connectionString, null, null, exception)
        {
        }

        public DBErrorNotificationEventArgs(string connectionString, string database, string table, Exception exception)
        {
            ConnectionString = connectionString;
            Database = database;
            Table = table;
            Exception = exception;
        }

        public string ConnectionString { get; }
        public string Database { get; }
        public string Table { get; }
        public Exception Exception { get; }
    }

    /// <summary>
    /// Whether the SQL Server Agent runs on the server of the connection string.
    /// </summary>
    public class DBAgentNotificationEventArgs : EventArgs
    {
        public DBAgentNotificationEventArgs(string connectionString, bool isRunning)
        {
            ConnectionString = connectionString;
            IsRunning = isRunning;
        }

        public string ConnectionString { get; }
        public bool IsRunning { get; }
    }

    /// <summary>
    /// Whether Service Broker is enabled on the database.
    /// </summary>
    public class DBBrokerNotificationEventArgs : EventArgs
    {
        public DBBrokerNotificationEventArgs(string database, string connectionString, bool isEnabled)
        {
            Database = database;
            ConnectionString = connectionString;
            IsEnabled = isEnabled;
        }

        public string Database { get; }
        public string ConnectionString { get; }
        public bool IsEnabled { get; }
    }
}
