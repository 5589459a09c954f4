/*
 * Holds health checks run against SQL Server itself.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        public static class NOTIFICATIONS
        {
            #region AGENT

            /// <summary>
            /// Captures the text that xp_servicecontrol reports for the SQL Server Agent service
            /// and returns 1 only when it reads exactly 'Running.'.
            /// </summary>
            public const string AGENT_STATUS = @"DECLARE
    @Temp table
    (
        [Result] varchar(255)
    );

INSERT INTO	@Temp ( [Result] )
EXEC [master].[dbo].[xp_servicecontrol] 'QUERYSTATE', 'SQLSERVERAGENT';

    SELECT TOP( 1 )
        CAST( CASE WHEN [Result] = 'Running.' THEN 1 ELSE 0 END AS bit )
    FROM
        @Temp
;";

            #endregion

            #region DATA TRANSFER

            /// <summary>
            /// Returns 1 when an enabled job name starts with the fixed prefix, otherwise 0; the
            /// category join adds no filter.
            /// </summary>
            public const string DATA_TRANSFER_JOB = @"
IF EXISTS
(
    SELECT 1
    FROM msdb.dbo.sysjobs AS sj 
        INNER JOIN [msdb].[dbo].[syscategories] AS sc ON sj.[category_id] = sc.[category_id]
    WHERE sj.name LIKE 'CDC.EZ360ARCHIVE_DataTransfer%' AND sj.enabled = 1
)
BEGIN
    SELECT 1 AS result
END
ELSE
BEGIN
    SELECT 0 AS result
END
;";

            #endregion

            #region BROKER

            public const string BROKER_STATUS = @"
SELECT TOP( 1 )
    [is_broker_enabled]
FROM
    [master].[sys].[databases]
WHERE
    [name] = PARSENAME( @Database, 1 )
;";

            #endregion
            
            #region NEW DATA

            /// <summary>
            /// Builds, but does not run, a SELECT MAX text over the identity column of the named
            /// table in schema IN.
            /// </summary>
            public const string QUERY_FOR_NEW_DATA = @"
SELECT 
    CONCAT( 'SELECT MAX (', QUOTENAME( c.name ), ') FROM ', QUOTENAME( s.name ), '.', QUOTENAME( t.name ))
FROM 
    sys.tables t
    INNER JOIN sys.columns c 
        ON t.object_id = c.object_id and c.is_identity = 1
    INNER JOIN sys.schemas s 
        ON s.schema_id = t.schema_id AND s.Name = 'IN'
WHERE t.Name = PARSENAME( @Table, 1 )
;";
            #endregion
        }
    }
}
