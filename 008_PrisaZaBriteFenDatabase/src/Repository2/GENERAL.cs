/*
 * Writes service log rows and links between raw data and the objects built from it. Both exception
 * inserts force IsError to 1 and record @ProcessID as CreatedBy. The second also stores the
 * message type, message ID, location, device and body of the message being handled.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class GENERAL
        {
            #region INSERT

            /// <summary>
            /// Inserts exception.
            /// </summary>
            internal const string INSERT_EXCEPTION = @"
INSERT INTO
    [SystemService].[Logs]
    (
        [RegisteredServiceID]
        , [IsError]
        , [Message]
        , [Source]
        , [StackTrace]
        , [CreatedBy]
    )
VALUES
(
    @RegisteredServiceID
    , 1
    , @Message
    , @Source
    , @StackTrace
    , @ProcessID
);
";

            /// <summary>
            /// Inserts exception and message.
            /// </summary>
            internal const string INSERT_EXCEPTION_AND_MESSAGE = @"
INSERT INTO
    [SystemService].[Logs]
    (
        [RegisteredServiceID]
        , [IsError]
        , [Message]
        , [Source]
        , [StackTrace]
        , [MessageType]
        , [MessageID]
        , [LocationID]
        , [DeviceID]
        , [Body]
        , [CreatedBy]
    )
VALUES
(
    @RegisteredServiceID
    , 1
    , @Message
    , @Source
    , @StackTrace
    , @MessageType
    , @MessageID
    , @LocationID
    , @DeviceID
    , @Body
    , @ProcessID
);
";

            internal const string INSERT_MESSAGE_REFERENCES = @"INSERT INTO
    [Service].[DataConnections]
    (
        [RawDataID]
        , [RawDataTable]
        , [ObjectID]
        , [BusinessDayKey]
        , [LocationID]
        , [ObjectTable]
        , [ParserType]
        , [RawDataCreatedOn]
        , [CreatedBy]
    )
SELECT
    [RawDataID]
    , [RawDataTable]
    , [ObjectID]
    , [BusinessDayKey]
    , [LocationID]
    , [ObjectTable]
    , [ParserType]
    , [RawDataCreatedOn]
    , @ProcessID
FROM
    @MessageReferences;";

            #endregion
        }
    }
}
