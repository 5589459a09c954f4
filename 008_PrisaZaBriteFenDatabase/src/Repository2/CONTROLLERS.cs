namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class CONTROLLERS
        {
            /// <summary>
            /// Lists every service version whose service type is named POSDATA and that is bound,
            /// through ControllerServices with SystemID 1, to a controller of a non-excluded model;
            /// controller and location Status are not checked. Identifier joins four IDs with
            /// colons: service version 5, location 12, controller 34 and model 2 give '5:12:34:2'.
            /// Both URL columns come from the ConnectionURLs row whose Name equals the controller's
            /// ControllerInterfaceURL, not from that column itself. With no such row, the LEFT JOIN
            /// yields NULL and the output is an empty string.
            /// </summary>
            internal const string SELECT_SERVICE_VERSIONS_ALL_LOCATIONS = @"SELECT SV.[ServiceVersionID]
                , CS.[LocationID]
                , CS.[ControllerID]
                , C.[ModelID]
                , CAST(SV.[ServiceVersionID] as varchar(20)) + ':' + CAST(CS.[LocationID] AS varchar(20)) + ':' + CAST(CS.[ControllerID] AS varchar(20)) + ':' + CAST( C.[ModelID] AS varchar(20)) as Identifier
                , CASE WHEN LEN( ISNULL(CU.[URLAddress], '') ) > 1 AND RIGHT( ISNULL(CU.[URLAddress], ''), 1 ) <> '/' THEN ISNULL(CU.[URLAddress], '') + '/' ELSE ISNULL(CU.[URLAddress], '') END as ControllerInterfaceURLOptional
                , CASE WHEN LEN( ISNULL(CU.[ExtendedURLAddress], '') ) > 1 AND RIGHT( ISNULL(CU.[ExtendedURLAddress], ''), 1 ) <> '/' THEN ISNULL(CU.[ExtendedURLAddress], '') + '/' ELSE ISNULL(CU.[ExtendedURLAddress], '') END as ControllerInterfaceURLOptionalExtended
            FROM [EZ360Controllers].[Controller].[ServiceVersions] SV 
                INNER JOIN [EZ360Controllers].[Controller].[Services] S ON SV.ServiceID = S.ServiceID 
                INNER JOIN [EZ360Controllers].[Controller].[ServiceTypes] ST ON S.ServiceTypeID = ST.ServiceTypeID AND ST.Name = 'POSDATA'
                INNER JOIN [EZ360Controllers].[Controller].[ControllerServices] CS ON CS.ServiceVersionID = SV.ServiceVersionID AND CS.SystemID = 1
                INNER JOIN [EZ360Objects].[Location].[Controllers] C ON C.LocationID = CS.LocationID AND C.ControllerID = CS.ControllerID AND C.ModelID NOT IN (0, 10, 100)
                LEFT OUTER JOIN [EZ360Controllers].[Controller].[ConnectionURLs] CU ON C.ControllerInterfaceURL = CU.Name";

            #region SELECT

            /// <summary>
            /// Selects controllers based on the controller model.
            /// </summary>
            internal const string SELECT = @"
                SELECT
                    [ModelID]
                    , [LocationID]
                    ,[ControllerID] AS [ID]
                    , [ControllerGUID] AS [GUID]
                    , [Name]
                    , CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
                FROM
                    [Location].[Controllers] WITH(nolock)
                WHERE
                    [Status] <> 'N'
                    AND
                    [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
                    AND
                    [ControllerID] IN
                    (
                        SELECT
                            [ControllerID]
                        FROM
                            [Register].[Registers] WITH(nolock)
                        WHERE
                            --[Status] = 'Y'
                            --AND
                            [ModelID] =
                            (
                                SELECT
                                    [ModelID]
                                FROM
                                    [Register].[Models] WITH(nolock)
                                WHERE
                                    [Name] = @ParserName
                            )
                    )
                    AND [LocationID] IN 
                            (
                                SELECT [LocationID] 
                                FROM [Location].[Locations] L WITH(nolock)
                                WHERE [Status] <> 'N'
                            )
                ORDER BY
                    [ControllerID] ASC;
                ";

            /// <summary>
            /// Selects controllers based on the controller model.
            /// </summary>
            internal const string SELECT_SENSORS = @"
SELECT
    [ModelID]
    , [LocationID]
    ,[ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [Name]
    , CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
FROM
    [Location].[Controllers] WITH(nolock)
WHERE
    [Status] <> 'N'
    AND
    [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
    AND
    [ControllerID] IN
    (
        SELECT
            [ControllerID]
        FROM
            [Sensor].[Sensors] WITH(nolock)
        WHERE
            --[Status] = 'Y'
            --AND
            [ModelID] IN
            (
                SELECT
                    [ModelID]
                FROM
                    [Sensor].[Models] WITH(nolock)
                WHERE
                    [Name] LIKE '%'+@ParserName+'%'
            )
    )
    AND [LocationID] IN 
            (
                SELECT [LocationID] 
                FROM [Location].[Locations] L WITH(nolock)
                WHERE [Status] <> 'N'
            )
ORDER BY
    [ControllerID] ASC;
";

            #endregion

            #region SELECT BY IDS

            /// <summary>
            /// Selects by controller IDs.
            /// </summary>
            internal const string SELECT_BY_IDS = @"
SELECT
    [ModelID]
    , [LocationID]
    , [ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [Name]
    , CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
FROM
    [Location].[Controllers] WITH(nolock)
WHERE
    [Status] <> 'N'
    AND
    [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
    AND
    [LocationID] IN
    (
        SELECT
            [LocationID] 
        FROM [Location].[Locations] WITH(nolock)
        WHERE 
            [Status] <> 'N'
            AND
            [LocationID] IN (SELECT [ID] FROM @Keys )
    )
ORDER BY
    [ControllerID] ASC;
";

            #endregion

            #region IDENTIFICATION_SELECT

            internal const string IDENTIFICATION_SELECT = @"SELECT 
    [ModelID]
    , [LocationID]
    , [ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [Name]
    , CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
FROM
    [Location].[Controllers] WITH(nolock)
WHERE
    [Status] <> 'N'
    AND 
    [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
    AND [LocationID] IN 
    (
        SELECT
            [LocationID] 
        FROM [Location].[Locations] WITH(nolock)
        WHERE [Status] <> 'N'
        AND 
        [Identification] LIKE @IdentificationPattern
    )";

            #endregion 

            #region MERGE

            /// <summary>
            /// Merges controller.
            /// </summary>
            internal const string MERGE = @"
MERGE INTO
    [Location].[Controllers] AS [C]
USING
    @Controllers AS [T]
ON
    [C].[ModelID] = [T].[ModelID]
    AND
    [C].[LocationID] = [T].[LocationID]
    --AND
    --[C].[Name] = [T].[Name]
    --AND
    --[C].[Status] = 'Y'
WHEN MATCHED THEN
    UPDATE
        SET
            [Status] = 'Y'
            , [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT
    (
        [LocationID]
        , [ModelID]
        , [Name]
        , [DisplayAs]
        , [Status]
        , [CreatedBy]
    )
    VALUES
    (
        [T].[LocationID]
        , [T].[ModelID]
        , [T].[Name]
        , [T].[DisplayAs]
        , 'Y'
        , @ProcessID
    )
OUTPUT
    INSERTED.[LocationID]
    , INSERTED.[ModelID]
    , INSERTED.[ControllerID]
    , INSERTED.[ControllerGUID]
    , INSERTED.[Name];
";

            #endregion
        }
    }
}
