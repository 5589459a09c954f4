/*
 * Wraps one ArchiveTableNotifier for a single registered table. It tracks whether that notifier is
 * enabled and turns its exceptions into ErrorNotification events instead of letting them escape.
 * It also turns each batch of identity changes into DBChange objects of the table's configured
 * type. Start, Stop and Restart report success as a bool, and DBNotifier relies on that to decide
 * what to log.
 */
using PrisaZa.DataCaptureNotifications.Model;
using PrisaZa.DataCaptureNotifications.Notifiers;
using PrisaZa.BriteFen.Database.Events;
using PrisaZa.BriteFen.Objects.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.BriteFen.Database.Notifications
{
    [Obsolete]
    internal class TableNotifier: IDisposable
    {
        private ArchiveTableNotifier notifier;
        private NotifiedTable table;
        
        public event EventHandler<DBNotificationChangeEventArgs> ChangeNotification;
        public event EventHandler<DBErrorNotificationEventArgs> ErrorNotification;

        public TableNotifier(long processID, ParserType parserType, NotifiedTable table)
        {
            ProcessID = processID;
            ParserType = parserType;
            this.table = table;

            // The watcher connects with the table's connection string, with a fixed Initial
            // Catalog added to it, and is given the full three-part table name. So the archive
            // catalog, not the table's own database, is where changes are read from.
            this.notifier = new ArchiveTableNotifier($"{ConnectionString};Initial Catalog=EZ360Archive", FullTableName, Column, Filter);
            this.notifier.Change += NotifierChange;
            this.notifier.Error += NotifierError;
        }

        public long ProcessID { get; }
        public ParserType ParserType { get; }

        public string ConnectionString { get { return table.ConnectionString; } }
        public string Database { get { return table.Database; } }
        public string Schema { get { return table.Schema; } }
        public string Table { get { return table.Table; } }
        public string Column { get { return table.Column; } }
        public string Filter { get { return table.Filter; } }
        public string FullTableName { get { return $"{this.Database}.{Schema}.{Table}"; } }
        /// <summary>
        /// True only after a Start succeeded and before the next Stop. Restart does not change it.
        /// </summary>
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// Only the event handlers are detached and the reference cleared; the notifier is not
        /// stopped here. DBNotifier calls Stop before Dispose for this reason.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if( notifier != null )
                {
                    notifier.Change -= NotifierChange;
                    notifier.Error -= NotifierError;
                    notifier = null;
                }
            }
        }
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns true when the notifier started or was already enabled. When Start throws, the
        /// flag stays false, the exception is raised through ErrorNotification, and the method
        /// returns false.
        /// </summary>
        public bool Start()
        {
            var result = false;

            try
            {
                if (!IsEnabled)
                {
                    notifier.Start();
                    IsEnabled = true;
                }
                result = true;
            }
            catch (Exception ex)
            {
                IsEnabled = false;
                OnNotifierError(ex);
            }

            return result;
        }
        /// <summary>
        /// The flag is cleared even when Stop throws. The result is false only in that case, and a
        /// second Stop is a no-op that returns true.
        /// </summary>
        public bool Stop()
        {
            var result = false;

            try
            {
                if (IsEnabled)
                {
                    notifier.Stop();
                }
                result = true;
            }
            catch (Exception ex)
            {
                OnNotifierError(ex);
            }
            IsEnabled = false;

            return result;
        }
        public bool Restart()
        {
            var result = false;

            try
            {
                // The result comes from the wrapped notifier. A thrown exception becomes an
                // ErrorNotification event and a false result.
                result = notifier.Restart();
            }
            catch (Exception ex)
            {
                OnNotifierError(ex);
            }

            return result;
        }


        private void NotifierChange(object sender, IdentityChangeArgs e)
        {
            OnNotifierChange(e);
        }
        private void NotifierError(object sender, NotifierExceptionEventArgs e)
        {
            // If ExceptionObject is not an Exception, the error event is raised with a null
            // exception.
            OnNotifierError(e.ExceptionObject as Exception);
        }
        /// <summary>
        /// Each identity action becomes one instance of table.Type, which must derive from DBChange
        /// and have a parameterless constructor. One event is raised per batch, even if the list is
        /// empty.
        /// </summary>
        private void OnNotifierChange(IdentityChangeArgs e)
        {
            var changes = new List<DBChange>();

            foreach (var change in e.IdentityActions)
            {
                var dbChange = (DBChange)Activator.CreateInstance(table.Type);
                dbChange.Time = change.OperationDate;
                dbChange.Operation = ConvertToDBOperation(change.Operation);
                dbChange.ID = change.Identity;
                // Empty entries are dropped. For example, "Name,,Price," becomes [Name, Price],
                // and a null ModifiedColumns leaves Columns null.
                dbChange.Columns = change.ModifiedColumns?.Split(',').Where(x => x.Length > 0).ToList();

                changes.Add(dbChange);
            }

            ChangeNotification?.Invoke(this, new DBNotificationChangeEventArgs(changes));
        }
        private void OnNotifierError(Exception ex)
        {
            ErrorNotification?.Invoke(this, new DBErrorNotificationEventArgs(ConnectionString, Database, Table, ex));
        }

        /// <summary>
        /// The match is case-sensitive. Only uppercase I, U and D map to an operation, so 'i' or
        /// any other character gives UNKNOWN.
        /// </summary>
        private DBOperation ConvertToDBOperation(char c)
        {
            var result = DBOperation.UNKNOWN;

            switch (c)
            {
                case 'I': result = DBOperation.INSERT; break;
                case 'U': result = DBOperation.UPDATE; break;
                case 'D': result = DBOperation.DELETE; break;
            }

            return result;
        }

        public override string ToString()
        {
            return $"[{GetType().Name}: Database={Database}, Schema={Schema}, Table={Table}, Column={Column}, IsEnabled={IsEnabled}, ConnectionString={ConnectionString}]";
        }
    }
}
