/*
 * Reads locations by identification pattern, register or sensor model, or ID, upserts them by
 * brand and identification, and lists a system ID per location. The four location reads skip
 * Status 'N' and left-join Address.Timezones. UTC comes from the timezone row when one exists and
 * otherwise from the location itself, and TimezoneName is NULL when there is none. Country,
 * language and currency default to 'US', 'EN-US' and 'USD' and are upper-cased, so a stored
 * 'en-gb' comes back as 'EN-GB'.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class LOCATIONS
        {
            #region IDENTIFICATION_SELECT

            /// <summary>
            /// Returns active locations whose Identification matches the LIKE pattern, in
            /// LocationID order. The pattern is applied as given, so % and _ act as wildcards, and
            /// a NULL Identification never matches.
            /// </summary>
            internal const string IDENTIFICATION_SELECT = @"SELECT
                [BrandID]
                , [LocationID] AS [ID]
                , [LocationGUID] AS [GUID]
                , L.[Name]
                , L.[DisplayAs]
                --, L.[UTC]
                , ISNULL( ATZ.UTC, L.[UTC] ) AS [UTC]
                , [Status]
                , ISNULL ([Identification], '' ) AS [Identification]
                , UPPER ( ISNULL ([CountryCode], 'US' ) ) AS [CountryCode]
                , UPPER ( ISNULL ([LanguageCode], 'EN-US' ) ) AS [LanguageCode]
                , UPPER ( ISNULL ([CurrencyCode], 'USD' ) ) AS [CurrencyCode]
                , ATZ.[Name] AS [TimezoneName]
FROM 
        [Location].[Locations] L WITH (nolock) LEFT JOIN [Address].[Timezones] ATZ ON L.[TimezoneID] = ATZ.[TimezoneID]
WHERE
        [Status] <> 'N'
        AND 
        [Identification] LIKE @IdentificationPattern
   
ORDER BY
        [LocationID] ASC;";

            #endregion

            #region SELECT

            /// <summary>
            /// Selects location by parser type.
            /// </summary>
            internal const string SELECT_BY_PARSER_TYPE = @"SELECT
    [BrandID]
    ,[LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , L.[Name]
    --, L.[UTC]
    , ISNULL( ATZ.UTC, L.[UTC] ) AS [Utc]
    , L.[DisplayAs]
    , [Status]
    , ISNULL( [Identification], '' ) AS [Identification]
    , UPPER( ISNULL( [CountryCode], 'US' ) ) AS [CountryCode]
    , UPPER( ISNULL( [LanguageCode], 'EN-US' ) ) AS [LanguageCode]
    , UPPER( ISNULL( [CurrencyCode], 'USD' ) ) AS [CurrencyCode]
    , ATZ.[Name] AS [TimezoneName]
FROM
    [Location].[Locations] L WITH (nolock) LEFT JOIN [Address].[Timezones] ATZ ON L.[TimezoneID] = ATZ.[TimezoneID]
WHERE
    [Status] <> 'N'
    AND
    [LocationID] IN
    (
        SELECT
            [C].[LocationID]
        FROM
            [Register].[Registers] AS [R] WITH(nolock)
                INNER JOIN
                    [Location].[Controllers] AS [C] WITH(nolock)
                        ON
                            [R].[ControllerID] = [C].[ControllerID]
        WHERE
            [C].[Status] <> 'N'
            AND
            [C].[ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
            AND
            --[R].[Status] = 'Y'
            --AND
            [R].[ModelID] IN
            (
                SELECT
                    [ModelID]
                FROM
                    [Register].[Models] WITH(nolock)
                WHERE
                    [Name] = @ParserName
            )
    )
ORDER BY
    [LocationID] ASC;";

            internal const string SELECT_BY_SENSOR_TYPE = @"SELECT
    [BrandID]
    ,[LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , L.[Name]
    --, L.[UTC]
    , ISNULL( ATZ.UTC, L.[UTC] ) AS [Utc]
    , L.[DisplayAs]
    , [Status]
    , ISNULL( [Identification], '' ) AS [Identification]
    , UPPER( ISNULL( [CountryCode], 'US' ) ) AS [CountryCode]
    , UPPER( ISNULL( [LanguageCode], 'EN-US' ) ) AS [LanguageCode]
    , UPPER( ISNULL( [CurrencyCode], 'USD' ) ) AS [CurrencyCode]
    , ATZ.[Name] AS [TimezoneName]
FROM
    [Location].[Locations] L WITH (nolock) LEFT JOIN [Address].[Timezones] ATZ ON L.[TimezoneID] = ATZ.[TimezoneID]
WHERE
    [Status] <> 'N'
    AND
    [LocationID] IN
    (
        SELECT
            [C].[LocationID]
        FROM
            [Sensor].[Sensors] AS [R] WITH(nolock)
                INNER JOIN
                    [Location].[Controllers] AS [C] WITH(nolock)
                        ON
                            [R].[ControllerID] = [C].[ControllerID]
        WHERE
            [C].[Status] <> 'N'
            AND
            [C].[ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
            AND
            [R].[ModelID] IN
            (
                SELECT
                    [ModelID]
                FROM
                    [Sensor].[Models] WITH(nolock)
                WHERE
                    [Name] LIKE '%'+@ParserName+'%'
            )
    )
ORDER BY
    [LocationID] ASC;";

            #endregion

            #region SELECT_BY_IDS

            /// <summary>
            /// Selects locations by given locations IDs.
            /// </summary>
            internal const string SELECT_BY_IDS = @"SELECT
    [BrandID]
    , [LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , L.[Name]
    , L.[DisplayAs]
    --, L.[UTC]
    , ISNULL( ATZ.UTC, L.[UTC] ) AS [UTC]
    , [Status]
    , ISNULL( [Identification], '' ) AS [Identification]
    , UPPER( ISNULL( [CountryCode], 'US' ) ) AS [CountryCode]
    , UPPER( ISNULL( [LanguageCode], 'EN-US' ) ) AS [LanguageCode]
    , UPPER( ISNULL( [CurrencyCode], 'USD' ) ) AS [CurrencyCode]
    , ATZ.[Name] AS [TimezoneName]
FROM
    [Location].[Locations] L WITH (nolock) LEFT JOIN [Address].[Timezones] ATZ ON L.[TimezoneID] = ATZ.[TimezoneID]
WHERE
    [Status] <> 'N'
    AND
    [LocationID] IN ( SELECT [ID] FROM @Keys )
    AND
    [LocationID] IN
    (
        SELECT
            [LocationID] 
        FROM [Location].[Controllers] WITH(nolock)
        WHERE 
            [Status] <> 'N'
            AND
            [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
            AND
            [LocationID] IN ( SELECT [ID] FROM @Keys )
    )
ORDER BY
    [LocationID] ASC;";

            #endregion
         
            #region MERGE

            /// <summary>
            /// Merges locations.
            /// </summary>
            internal const string MERGE = @"
MERGE INTO
    [Location].[Locations] AS [L]
USING
    @Locations AS [T]
ON
    [L].[BrandID] = [T].[BrandID]
    AND
    [L].[Identification] = [T].[Identification]
    --AND
    --[L].[Status] = 'Y'
WHEN MATCHED THEN
    UPDATE
        SET
            [Status] = 'Y'
            , [ModifiedBy] = [L].[ModifiedBy],
            [Name] = CASE WHEN [T].[Name] <> [L].[Name] THEN [T].[Name]  ELSE [L].[Name] END,
            [DisplayAs] = CASE WHEN [T].[DisplayAs] <> [L].[DisplayAs] THEN [T].[DisplayAs] ELSE [L].[DisplayAs] END
WHEN NOT MATCHED THEN
    INSERT
    (
        [LocationGUID]
        , [BrandID]
        , [AddressID]
        , [Name]
        , [DisplayAs]
        , [Identification]
        , [UTC]
        , [Status]
        , [IsDataOnly]
        , [IsVideoOnly]
        , [CreatedBy]
    )
    VALUES
    (
        NEWID()
        , [T].[BrandID]
        , 0 -- UNDEFINED
        , [T].[Name]
        , [T].[DisplayAs]
        , [T].[Identification]
        , [T].[UTC]
        , 'Y'
        , 0
        , 0
        , @ProcessID
    )
OUTPUT
    INSERTED.[LocationID]
    , INSERTED.[LocationGUID]
    , INSERTED.[BrandID]
    , INSERTED.[Identification];
";

            #endregion

            /// <summary>
            /// Returns one row per Location.Locations row, with no Status filter. Each row carries
            /// the same SystemID, read from the Config.VariableBigInt function called with 'SYSTEM'
            /// and 'SystemID', or 0 when that returns NULL.
            /// </summary>
            internal const string SYSTEMID = @"SELECT
            L.[LocationID]
            , ISNULL([BRITEFEN].[Config].[VariableBigInt]('SYSTEM','SystemID'),0) AS SystemID
            FROM [EZ360Objects].[Location].[Locations] L";
        }
    }
}
