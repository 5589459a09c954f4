/*
 * Works a local inbound queue in IN._RAWDATA and reads the location this database serves. Rows are
 * claimed, given a status, released and marked sent through these statements; a NULL Status counts
 * as 0, so new rows and rows reset to NULL are picked up again. LocalTime is CreatedOn shifted by
 * the row's UTC minutes: CreatedOn 12:00 with UTC -300 gives 07:00. The location and controller
 * reads both take the lowest LocationID whose Status is not 'N', so with several such locations
 * only that first one is used.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class LOCAL
        {

            #region SELECT PREPARSER TYPE

            /// <summary>
            /// Selects preparser type.
            /// </summary>
            internal const string SELECT_PREPARSER_TYPE = @"SELECT TOP ( 1 )
    [INRawDataID] AS [ID]
    , [Type] AS [Name]
FROM
    [IN].[_RAWDATA] WITH(nolock)
WHERE
    ISNULL( [Status], 0 ) <> 3010
ORDER BY
    [INRawDataID] ASC;";

            #endregion

            #region SELECT_FIRST_MESSAGE

            /// <summary>
            /// Selects first message.
            /// </summary>
            internal const string SELECT_FIRST_MESSAGE = @"SELECT TOP ( 1 )
    [INRawDataID] AS [ID]
    , [Data] AS [Body]
    , [UTC] AS [UTC]
    , [CreatedOn] AS [UTCTime]
    , [Type] AS [DataType]
    , DATEADD( minute, [UTC], [CreatedOn] ) AS [LocalTime]
FROM
    [IN].[_RAWDATA] WITH(nolock)
WHERE 
    ISNULL( [Status], 0 ) IN (0, 3012)
ORDER BY
    [INRawDataID] ASC;";

            #endregion

            #region UPDATE_PREPARSER_AS_UNKNOWN

            /// <summary>
            /// Updates specified preparser as unknown.
            /// </summary>
            internal const string UPDATE_PREPARSER_AS_UNKNOWN = @"UPDATE
    [IN].[_RAWDATA]
SET
    [Status] = 3010
WHERE
    [INRawDataID] = @ID;";

            #endregion

            #region UPDATE_MESSAGE_STATUS

            /// <summary>
            /// Updates message status.
            /// </summary>
            internal const string UPDATE_MESSAGE_STATUS = @"UPDATE
    [IN].[_RAWDATA]
SET
    [Status] = @STATUS,
    [ProcessID] = @ProcessID
WHERE
    [INRawDataID] = @ID;";

            #endregion

            #region SELECT_LOCATION

            /// <summary>
            /// Selects current location.
            /// </summary>
            internal const string SELECT_LOCATION = @"SELECT TOP( 1 )
    [LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , [BrandID]
    , [Name]
    , [DisplayAs] 
    , '' AS [Identification]
    , [UTC]
    , [Status]
    , UPPER( ISNULL( [CountryCode], 'US' ) ) AS [CountryCode]
    , UPPER( ISNULL( [LanguageCode], 'EN-US' ) ) AS [LanguageCode]
    , UPPER( ISNULL( [CurrencyCode], 'USD' ) ) AS [CurrencyCode]
    , '' AS [TimezoneName]
FROM
 [Location].[Locations] WITH(nolock)
WHERE
 [Status] <> 'N'
ORDER BY LocationID;";

            #endregion

            #region SELECT_CONTROLLERS

            /// <summary>
            /// Selects controllers.
            /// </summary>
            internal const string SELECT_CONTROLLERS = @"    SELECT
 [ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [LocationID]
    , [ModelID]
    , [Name]
FROM
 [Location].[Controllers] WITH(nolock)
   WHERE
        LocationID IN 
        (
            SELECT TOP (1) LocationID
            FROM
             [Location].[Locations] WITH(nolock)
            WHERE
             [Status] <> 'N'
            ORDER BY LocationID 
        )
    AND [Status] <> 'N';";

            #endregion

            #region SELECT_REGISTERS

            /// <summary>
            /// Selects registers.
            /// </summary>
            internal const string SELECT_REGISTERS = @"SELECT
        R.[RegisterID] AS [ID]
        , R.[RegisterGUID] AS [GUID]
        , R.[ControllerID]	
        , R.[ModelID]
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
        R.[ControllerID] = @ID AND
        R.[Status] <> 'N';";

            #endregion

            #region SELECT

            /// <summary>
            /// Selects preparsed messages.
            /// </summary>
            internal const string SELECT = @"UPDATE
    [IN].[_RAWDATA]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[INRawDataID] AS [ID]
    , [DELETED].[Data] AS [Body]
    , [DELETED].[UTC] AS [UTC]
    , [DELETED].[CreatedOn] AS [UTCTime]
    , [DELETED].[Type] AS [DataType]
    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]
WHERE
    [INRawDataID] IN
    (
        SELECT TOP( @Rows )
            [INRawDataID]
        FROM
            [IN].[_RAWDATA] WITH(nolock)
        WHERE
            ISNULL( [Status], 0 ) IN (0, 3012)
        ORDER BY
            [INRawDataID] ASC
    );";

            internal const string SELECT_REOPEN_CHECK = @"
UPDATE
    [IN].[_RAWDATA]
SET
    [ProcessID] = @ProcessID
OUTPUT
    [DELETED].[INRawDataID] AS [ID]
    , [DELETED].[Data] AS [Body]
    , [DELETED].[UTC] AS [UTC]
    , [DELETED].[CreatedOn] AS [UTCTime]
    , [DELETED].[Type] AS [DataType]
    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]
WHERE
     datediff(day, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0
     AND
     datediff(month, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0
     AND
     datediff(year, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0
     AND
     DATEADD( minute, [UTC], [CreatedOn] ) < @lastActionDate";

            /// <summary>
            /// Selects preparsed messages.
            /// </summary>
            internal const string __SELECT = @"UPDATE
    [IN].[_RAWDATA]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[INRawDataID] AS [ID]
    , [DELETED].[Data] AS [Body]
    , [DELETED].[UTC] AS [UTC]
    , [DELETED].[CreatedOn] AS [UTCTime]
    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]
WHERE
    --data like '%UserClockingAdjustmentNew%'
    data like '%CLOCK-IN%'
    --[INRawDataID] = 463;";

            internal const string UPDATE_LAST_DATA = @"UPDATE [EZ360Communication].[IN].[Brink_Data]
   SET [ProcessID] = null
      ,[Status] = null
   WHERE [BrinkDataID] in (SELECT TOP(10000) [BrinkDataID] 
   FROM [EZ360Communication].[IN].[Brink_Data] 
   WHERE [LocationID] IN (
   SELECT [ID] 
   FROM @Keys) 
   ORDER BY [BrinkDataID] DESC)";

            #endregion

            #region UPDATE

            /// <summary>
            /// Updates preparsed messages.
            /// </summary>
            internal const string UPDATE = @"UPDATE
    [IN].[_RAWDATA]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[_RAWDATA] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[INRawDataID];";

            /// <summary>
            /// Updates preparsed messages.
            /// </summary>
            internal const string UPDATE_SENT = @"UPDATE
    [IN].[_RAWDATA]
SET
    [IsSent] = 1
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[_RAWDATA] AS [T] WITH(nolock)
        INNER JOIN
            @Keys AS [K]
                ON [K].[ID] = [T].[INRawDataID]
                WHERE [K].[ID] != -1;";

            #endregion

            #region UPDATE_RADIANT_MESSAGES

            /// <summary>
            /// Updates radiant messages.
            /// </summary>
            internal const string UPDATE_RADIANT_MESSAGES = @"UPDATE
    [IN].[_RAWDATA]

SET
    [Status] = NULL
    , [ProcessID] = NULL
    , [ModifiedBy] = NULL
    , [ModifiedOn] = NULL
WHERE [IsSent] IS NULL 
    AND ( [ProcessID] IS NOT NULL 
        OR [Status] IS NOT NULL );";

            #endregion

            /// <summary>
            /// Releases every unsent row that holds a ProcessID with status 0 or 1 by setting
            /// ProcessID and Status to NULL, which makes SELECT and SELECT_FIRST_MESSAGE pick it up
            /// again. The EXISTS test only skips the UPDATE when nothing qualifies, since both use
            /// the same filter. The statement that follows it in the file resets unsent rows the
            /// same way but also clears ModifiedBy and ModifiedOn.
            /// </summary>
            internal const string VERIFY_MESSAGES = @"
IF EXISTS
(
    SELECT 1
    FROM
        [IN].[_RAWDATA] WTH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] IN ( 0, 1 )
        AND
        [IsSent] IS NULL
)
BEGIN
    UPDATE
        [IN].[_RAWDATA]
    SET
        [ProcessID] = NULL
        , [Status] = NULL
        , [ModifiedBy] = @ProcessID
        , [ModifiedOn] = GETUTCDATE()
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] IN ( 0, 1 )
        AND
        [IsSent] IS NULL
END
";

            /// <summary>
            /// Upserts text overlay lines into dbo.TextInformation. A line matches a stored one
            /// with the same date, register, camera and command when their first 70 characters,
            /// after leading spaces, are equal; the full new line then replaces the message. For
            /// example, two lines that differ only from character 71 on count as the same entry, so
            /// the later one overwrites the earlier. Leading spaces are ignored for matching but
            /// kept in the stored text.
            /// </summary>
            internal const string MERGE_TEXTOVERLAY = @"MERGE INTO
    [dbo].[TextInformation] AS [TI]
USING
    @TextInfoParams as [T]
ON
    [TI].[IdTextDate] = [T].[TrnRTCDate]
    AND
    [TI].[IdPos] = [T].[RegisterID]
    AND
    [TI].[CameraID] = [T].[CameraNo]
    AND
    [TI].[Command] = [T].[Mode]
    AND
    LEFT( LTRIM( [TI].[Message] ), 70 ) = LEFT( LTRIM( [T].[Line] ), 70 )
WHEN MATCHED THEN
    UPDATE
        SET [Message] = [T].[Line]
WHEN NOT MATCHED THEN
    INSERT
           (
           [IdTextDate]
           ,[IdPos]
           ,[CameraId]
           ,[Message]
           ,[Command]
           )
     VALUES
           (
           [TrnRTCDate]
           ,[RegisterID]
           ,[CameraNo]
           ,[Line]
           ,[Mode]
           );";
        }
    }
}
