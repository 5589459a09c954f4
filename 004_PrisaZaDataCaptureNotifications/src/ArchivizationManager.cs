/*
 * Wraps stored procedures that manage table archiving and tracking: listing tracked tables,
 * enabling or disabling a table, setting a database's retention, forcing a data transfer and
 * reading archived rows. Each call opens its own SqlConnection from the stored string and disposes
 * it before returning. The instance holds only that string. Errors raised inside the try blocks
 * are logged at Error level and turned into false or null, so callers must check the result.
 */
using Dapper;
using PrisaZa.DataCaptureNotifications.Logging;
using PrisaZa.DataCaptureNotifications.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace PrisaZa.DataCaptureNotifications
{
    public class ArchivizationManager : IArchivizationManager
    {
        private readonly string _connectionString;

        public ArchivizationManager(string connectionString)
        {
            _connectionString = connectionString;
        }

        public IList<ArchiveObjectInfo> GetTrackedTables()
        {
            this.Log(LogLevel.Debug, () => $"Tracked tables request");

            using (var connection = new SqlConnection(_connectionString))
            {
                // Dapper sends the bracketed procedure name as command text and maps each column
                // onto the ArchiveObjectInfo property with the same name. No rows give an empty
                // list; null comes only from the catch below.
                try { return connection.Query<ArchiveObjectInfo>("[Archive].[GetActiveTables]")?.ToList(); }
                catch (Exception ex)
                {
                    this.Log(LogLevel.Error, () => $"{ex.ToString()}");
                    return null;
                }
            }
        }

        public bool ForceArchivization()
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    // True is returned only after the procedure has finished without an exception,
                    // since Execute waits for it.
                    connection.Execute("[Archive].[TransferData]");
                }
                return true;
            }
            catch (Exception ex)
            {
                this.Log(LogLevel.Error, () => $"{ex.ToString()}");
                return false;
            }
        }

        public bool EnableTable(string name)
        {
            return _SetTable(name, null, true);
        }

        public bool EnableTable(string name, string columnsList)
        {
            return _SetTable(name, columnsList, true);
        }

        public bool DisableTable(string name)
        {
            return _SetTable(name, null, false);
        }

        /// <summary>
        /// Both EnableTable overloads and DisableTable end up here. A null columnsList is sent as
        /// SQL NULL, and when disabling it is not sent at all.
        /// </summary>
        private bool _SetTable(string name, string columnsList, bool enabled)
        {
            this.Log(LogLevel.Debug, () => $"Set table: {name}. Columns: {columnsList}. Enabled: {enabled}");

            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    if (enabled) { connection.Execute("[dbo].[EnableTable] @TableName, @ColumnsList", new { TableName = name, ColumnsList = columnsList }); }
                    else { connection.Execute("[dbo].[DisableTable] @TableName", new { TableName = name }); }
                }
                return true;
            }
            catch (Exception ex)
            {
                this.Log(LogLevel.Error, () => $"{ex.ToString()}");
                return false;
            }
        }

        public bool SetDataRetention(string databaseName, int retentionTime)
        {
            this.Log(LogLevel.Debug, () => $"Data retention configuration change");

            using (var connection = new SqlConnection(_connectionString))
            {
                try
                {
                    // The parameters are passed by position, so their order in this text must
                    // match the procedure's parameter order. retentionTime is sent as minutes.
                    connection.Execute("[dbo].[SetDatabaseRetention] @RetentionInMinutes, @DatabaseName", new { RetentionInMinutes = retentionTime, DatabaseName = databaseName });
                    return true;
                }
                catch (Exception ex)
                {
                    this.Log(LogLevel.Error, () => $"{ex.ToString()}");
                    return false;
                }
            }
        }

        public IList<T> GetObjectData<T>(string tableName, DateTime? dateFrom, DateTime? dateTo)
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    // Absent dates go out as SQL NULL. Rows are mapped onto T by column name, so
                    // only T properties named like the returned columns get filled.
                    return connection.Query<T>("[Archive].[GetObjectData] @TableName, @DateFrom, @DateTo", new { TableName = tableName, DateFrom = dateFrom, DateTo = dateTo })?.ToList();
                }
            }
            catch (Exception ex)
            {
                this.Log(LogLevel.Error, () => $"{ex.ToString()}");
                return null;
            }
        }
    }
}
