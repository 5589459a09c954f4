/*
 * Defines the base for change notifications: each instance describes one changed row and replays
 * that change onto a Repository. An instance carries the table, operation, row ID, changed
 * columns, data source and time. Handle runs the change only when the given data source matches,
 * and Execute dispatches on Operation to Delete, Insert or Update. Subclasses override the
 * callback-taking overloads, while the base versions only report that the operation is not
 * supported. Each overload without a callback forwards a null callback, so it produces no
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PrisaZa.BriteFen.Objects;
using PrisaZa.EventBasedCommunication;

namespace PrisaZa.BriteFen.Database.Notifications
{
    public abstract class DBChange : IDBChange, IEventAggregatorItem
    {
        /// <summary>
        /// Holds the names of the changed columns. Update paths need it non-null because
        /// IsImportantUpdate enumerates it, whereas ToString prints null when it is unset.
        /// </summary>
        public IEnumerable<string> Columns;
        public DateTime Time { get; set; }
        public DBOperation Operation { get; set; }
        public long ID { get; set; }
        public string DataSource { get; set; }
        public string FullTableName { get; set; }

        public void Handle(string dataSource, DbContextsManager dbm, Repository repository)
        {
            Handle(dataSource, null, dbm, repository);
        }

        public void Handle(string dataSource, Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // The comparison ignores case, so "SALES" matches "Sales". Two null values also count
            // as equal. A mismatch returns without running anything or sending a message.
            if (ValidateDataSource(dataSource))  Execute(action, dbm, repository);
        }

        private bool ValidateDataSource(string dataSource)
        {
            return string.Equals(dataSource, DataSource, StringComparison.InvariantCultureIgnoreCase);
        }

        public void Execute(DbContextsManager dbm, Repository repository)
        {
            Execute(null, dbm, repository);
        }

        public void Execute(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // Any Operation value other than these three cases falls through and does nothing.
            switch (this.Operation)
            {
                case DBOperation.DELETE:
                    Delete(action, dbm, repository);
                    break;

                case DBOperation.INSERT:
                    Insert(action, dbm, repository);
                    break;

                case DBOperation.UPDATE:
                    Update(action, dbm, repository);
                    break;
            }
        }

        public virtual void Delete(DbContextsManager dbm, Repository repository)
        {
            Delete(null, dbm, repository);
        }

        public virtual void Delete(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            action?.Invoke(string.Format("{0}: delete is not supported", this.GetType().Name));
        }

        public virtual void Insert(DbContextsManager dbm, Repository repository)
        {
            Insert(null, dbm, repository);
        }

        public virtual void Insert(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            action?.Invoke(string.Format("{0}: insert is not supported", this.GetType().Name));
        }

        public virtual void Update(DbContextsManager dbm, Repository repository)
        {
            Update(null, dbm, repository);
        }

        public virtual void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            action?.Invoke(string.Format("{0}: update is not supported", this.GetType().Name));
        }

        public override string ToString()
        {
            // Columns are joined with "|", so Name and DisplayAs print as [Name|DisplayAs].
            return string.Format("[{0}: Table name={1}, Time={2}, Operation={3}, ID={4}, Columns=[{5}]]", 
                GetType().Name, 
                this.FullTableName, 
                this.Time, 
                this.Operation, 
                this.ID,
                this.Columns != null ? string.Join("|", this.Columns) : null);
        }

        /// <summary>
        /// Returns false only when the change touches audit columns alone. [ModifiedOn] and
        /// [ModifiedBy, ModifiedOn] give false, while [Name, ModifiedOn] gives true, and so does an
        /// empty list.
        /// </summary>
        protected bool IsImportantUpdate(IEnumerable<string> columns)
        {
            // The sequence is copied once so that Count and index access can be used on it.
            List<string> list = columns.ToList();

            return !((list.Count == 1 && (list[0] == "ModifiedOn" || list[0] == "ModifiedBy")) ||
                     (list.Count == 2 && columns.Any(x => x == "ModifiedOn") && columns.Any(x => x == "ModifiedBy")));
        }
    }
}
