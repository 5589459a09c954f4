/*
 * Describes an obsolete internal notifier contract: tables are registered, Start and Stop control
 * it, and changes and errors surface as events.
 */
using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Database.Events;

namespace PrisaZa.BriteFen.Database.Notifications
{
    [Obsolete]
    // ReSharper disable once InconsistentNaming
    interface IDBNotification
    {
        event EventHandler<DBNotificationChangeEventArgs> ChangeNotification;
        event EventHandler<DBErrorNotificationEventArgs> ErrorNotification;
        void AddNotifiedTable(NotifiedTable table);
        void AddNotifiedTables(IEnumerable<NotifiedTable> tables);
        void Start();
        void Stop();
    }
}
