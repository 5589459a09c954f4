/*
 * Reads registers with their camera and upserts registers by number, controller and model. Every
 * read left-joins Camera.Cameras and substitutes -1 for camera number and ID, and 0 for VideoHQ
 * and VideoLQ, when a register has no camera. Every read also requires the register's controller
 * to be active, of a non-excluded model, at an active location; the GROUP BY in those subqueries
 * only removes repeated controller IDs. MERGE returns ControllerID, RegisterID, RegisterGUID and
 * Number for matched and inserted rows alike, since a match performs an update.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class REGISTERS
        {
            #region IDENTIFICATION SELECT

            /// <summary>
            /// Like SELECT_BY_PARSER_NAME, this read skips registers with Status 'N'. Their
            /// controller and location must be active and match the identification pattern.
            /// </summary>
            internal const string IDENTIFICATION_SELECT = @"SELECT
        R.[ModelID]
        , R.[ControllerID]
        , R.[RegisterID] AS [ID]
        , R.[RegisterGUID] AS [GUID]
        , R.[Name]
        , R.[Number]
        , ISNULL(C.[Number], -1) as CameraNumber
        , ISNULL(C.[VideoHQ], 0) as VideoHQ
        , ISNULL(C.[VideoLQ], 0) as VideoLQ
        , ISNULL(R.[CameraID], -1) as CameraID
    FROM
        [Register].[Registers] R WITH(nolock) 
    LEFT OUTER JOIN Camera.Cameras C WITH(nolock) ON R.CameraID = C.CameraID
WHERE
    R.[Status] <> 'N'
    AND
    R.[ModelID] IN
    (
        SELECT
            [RM].[ModelID]
        FROM
            [Register].[Models] AS [RM] WITH(nolock)
        WHERE
            [RM].[Name] = @ParserName
    )
AND
    R.[ControllerID] IN
    (
        SELECT
            CS.[ControllerID]
        FROM
            [Location].[Controllers] AS [CS] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [CS].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Identification] LIKE @IdentificationPattern 
            AND [L].[Status] <> 'N'
            AND [CS].[Status] <> 'N'
            AND [CS].[ModelID] NOT IN (0, 10, 100)
        GROUP BY CS.[ControllerID]
    )";

            #endregion

            #region SELECT

            /// <summary>
            /// Selects registers
            /// </summary>
            internal const string SELECT_BY_PARSER_NAME = @"SELECT
        R.[ModelID]
        , R.[ControllerID]
        , R.[RegisterID] AS [ID]
        , R.[RegisterGUID] AS [GUID]
        , R.[Name]
        , R.[Number]
        , ISNULL(C.[Number], -1) as CameraNumber
        , ISNULL(C.[VideoHQ], 0) as VideoHQ
        , ISNULL(C.[VideoLQ], 0) as VideoLQ
        , ISNULL(R.[CameraID], -1) as CameraID
    FROM
        [Register].[Registers] R WITH(nolock) 
    LEFT OUTER JOIN Camera.Cameras C WITH(nolock) ON R.CameraID = C.CameraID
WHERE
    R.[Status] <> 'N'
    AND
    R.[ModelID] IN
    (
        SELECT
            [RM].[ModelID]
        FROM
            [Register].[Models] AS [RM] WITH(nolock)
        WHERE
            [RM].[Name] = @ParserName
    )
    AND
    R.[ControllerID] IN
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

            #region SELECT BY IDS

            /// <summary>
            /// Selects regiters by given IDs.
            /// </summary>
            internal const string SELECT_BY_IDS = @"SELECT
    R.[ModelID]
        , R.[ControllerID]
        , R.[RegisterID] AS [ID]
        , R.[RegisterGUID] AS [GUID]
        , R.[Name]
        , R.[Number]
        , ISNULL(C.[Number], -1) as CameraNumber
        , ISNULL(C.[VideoHQ], 0) as VideoHQ
        , ISNULL(C.[VideoLQ], 0) as VideoLQ
        , ISNULL(R.[CameraID], -1) as CameraID
    FROM
        [Register].[Registers] R WITH(nolock) 
    LEFT OUTER JOIN Camera.Cameras C WITH(nolock) ON R.CameraID = C.CameraID
WHERE
    R.[RegisterID] IN
    (
        SELECT [ID] FROM @Keys
    )
    AND
    R.[ControllerID] IN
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
            /// Merges registers.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Register].[Registers] AS [R]
USING
    @Registers AS [T]
ON
    [R].[Number] = [T].[Number]
    AND
    [R].[ControllerID] = [T].[ControllerID]
    AND
    [R].[ModelID] = [T].[ModelID]
WHEN MATCHED THEN
    UPDATE
        SET
            [Status] = 'Y'
            , [ModifiedBy] = [R].[ModifiedBy]
            , [Name] = CASE WHEN ISNULL( [R].[ModifiedBy], 0 ) <= 1 THEN [T].[Name] ELSE [R].[Name] END
            , [DisplayAs] = CASE WHEN ISNULL( [R].[ModifiedBy], 0 ) <= 1 THEN UPPER( [T].[Name] ) ELSE [R].[DisplayAs] END
WHEN NOT MATCHED THEN
    INSERT
    (
        [RegisterGUID]
        , [ModelID]
        , [ControllerID]
        , [RevenueID]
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
        , 0 -- UNDEFINED
        , 1 -- GENERAL
        , [T].[Name]
        , UPPER( [T].[Name] )
        , [T].[Number]
        , 'Y'
        , @ProcessID
        ,GETUTCDATE()
    )
OUTPUT
    INSERTED.[ControllerID]
    ,INSERTED.[RegisterID]
    , INSERTED.[RegisterGUID]
    , INSERTED.[Number];";

            #endregion
        }
    }
}
