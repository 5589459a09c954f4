/*
 * Reads sensors that are not Status 'N' and sit on active controllers of non-excluded models at
 * active locations, and upserts sensors by number, controller and model. MERGE reactivates matched
 * sensors. It replaces Name and DisplayAs only while ModifiedBy is NULL or at most 1: on such a
 * row, input 'door a' gives Name 'door a' and DisplayAs 'DOOR A', while a larger ModifiedBy keeps
 * both. New sensors get ViewID 1 and a new GUID. OUTPUT returns ControllerID, SensorID, SensorGUID
 * and Name for matched and new rows.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class SENSORS
        {

            #region SELECT

            /// <summary>
            /// Selects sensors
            /// </summary>
            internal const string SELECT = @"SELECT
        S.[ModelID]
        , S.[ControllerID]
        , S.[SensorID] AS [ID]
        , S.[SensorGUID] AS [GUID]
        , S.[Name]
    FROM
        [Sensor].[Sensors] S WITH(nolock) 
WHERE
    S.[Status] <> 'N'
    AND
    S.[ControllerID] IN
    (
        SELECT
            CS.[ControllerID]
        FROM
            [Location].[Controllers] AS [CS] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [CS].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Status] <> 'N'
            AND [CS].[Status] <> 'N'
            AND [CS].[ModelID] NOT IN (0, 10, 100)
        GROUP BY CS.[ControllerID]
    );";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges sensors.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Sensor].[Sensors] AS [S]
USING
    @Sensors AS [T]
ON
    [S].[Number] = [T].[Number]
    AND
    [S].[ControllerID] = [T].[ControllerID]
    AND
    [S].[ModelID] = [T].[ModelID]
WHEN MATCHED THEN
    UPDATE
        SET
            [Status] = 'Y'
            , [ModifiedBy] = [S].[ModifiedBy]
            , [Name] = CASE WHEN ISNULL( [S].[ModifiedBy], 0 ) <= 1 THEN [T].[Name] ELSE [S].[Name] END
            , [DisplayAs] = CASE WHEN ISNULL( [S].[ModifiedBy], 0 ) <= 1 THEN UPPER( [T].[Name] ) ELSE [S].[DisplayAs] END
WHEN NOT MATCHED THEN
    INSERT
    (
        [SensorGUID]
        , [ModelID]
        , [ControllerID]
        , [ViewID]
        , [Name]
        , [DisplayAs]
        , [Number]
        , [Status]
        , [CreatedBy]
        , [CreatedOn]
    )
    VALUES
    (
        NEWID()
        , [T].[ModelID]
        , [T].[ControllerID]
        , 1
        , [T].[Name]
        , UPPER( [T].[Name] )
        , [T].[Number]
        , 'Y'
        , @ProcessID
        ,GETUTCDATE()
    )
OUTPUT
    INSERTED.[ControllerID]
    ,INSERTED.[SensorID]
    ,INSERTED.[SensorGUID]
    ,INSERTED.[Name];";

            #endregion
        }
    }
}
