/*
 * One row of [Archive].[GetActiveTables], filled by Dapper by property name.
 */
namespace PrisaZa.DataCaptureNotifications.Model
{
    public class ArchiveObjectInfo
    {
        public int DatabaseID { get; set; }
        public int ObjectID { get; set; }
        public string DatabaseName { get; set; }
        public string SchemaName { get; set; }
        public string TableName { get; set; }
        /// <summary>
        /// Computed, not read from the query. For Sales, dbo and Orders it yields
        /// [Sales].[dbo].[Orders].
        /// </summary>
        public string DatabaseSchemaTableName => $"[{DatabaseName}].[{SchemaName}].[{TableName}]";
        public int ArchiveObjectID { get; set; }
        public string ArchiveObjectName { get; set; }
    }
}
