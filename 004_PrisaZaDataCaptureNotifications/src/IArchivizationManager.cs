/*
 * Contract for the archive and tracking operations. In ArchivizationManager, booleans report
 * success and the list methods return null after a failure.
 */
using PrisaZa.DataCaptureNotifications.Model;
using System;
using System.Collections.Generic;

namespace PrisaZa.DataCaptureNotifications
{
    public interface IArchivizationManager
    {
        bool DisableTable(string name);
        bool EnableTable(string name);
        bool EnableTable(string name, string columnsList);
        bool ForceArchivization();
        bool SetDataRetention(string databaseName, int retentionTime);
        IList<ArchiveObjectInfo> GetTrackedTables();
        IList<T> GetObjectData<T>(string tableName, DateTime? dateFrom, DateTime? dateTo);
    }
}
