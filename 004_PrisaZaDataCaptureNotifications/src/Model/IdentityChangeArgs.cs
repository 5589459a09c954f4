/*
 * Event data for a batch of row-level changes to one table, with a synchronization time for the
 * batch. Each IdentityChange gives an operation code, when it happened, a string of modified
 * columns and the row's identity value.
 */
using System;
using System.Collections.Generic;

namespace PrisaZa.DataCaptureNotifications.Model
{
    public class IdentityChangeArgs : EventArgs
    {
        public IdentityChangeArgs(IList<IdentityChange> identityChanges, DateTime synchronizationDate, string tableName)
        {
            // Keeps the caller's list reference, so later changes to that list show through
            // IdentityActions.
            IdentityActions = identityChanges;
            SynchronizationDate = synchronizationDate;
            TableName = tableName;
        }

        public string TableName { get; private set; }
        public DateTime SynchronizationDate { get; private set; }
        public IList<IdentityChange> IdentityActions { get; private set; }

        public override string ToString()
        {
            // A null list prints nothing after the count label, because ?. yields null.
            return $"Table name: {TableName}. Synchronization date: {SynchronizationDate}. Identity actions count:{IdentityActions?.Count}";
        }
    }

    public class IdentityChange
    {
        public char Operation { get; set; }
        public DateTime OperationDate { get; set; }
        public string ModifiedColumns { get; set; }
        public long Identity { get; set; }

        public override string ToString()
        {
            return $"Operation: {Operation}. Operation date: {OperationDate}. Modified columns:{ModifiedColumns}. Identity: {Identity}.";
        }
    }
}
