/*
 * Reads and updates a raw-message table and service-registration tables in SQL Server for a parser
 * process, using SQL text held inline and parser-specific queries taken from a repository chosen
 * by parser type. A process first obtains a service ID, then registers and keeps its registration
 * alive, then claims batches of raw rows, parses them elsewhere, writes back statuses and
 * references, and finally marks rows as sent. Claiming works by stamping rows with the process ID
 * inside an UPDATE whose OUTPUT clause returns the pre-update row. Reset queries clear that stamp
 * on rows that were never sent, so they can be claimed again. Failures go to a log table.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Dapper;

using PrisaZa.BriteFen.Database.SQLRepository;
using PrisaZa.BriteFen.Database.SQLRepository.Enums;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database
{
    public class DBCommunication : DB
    {
        #region Privates
        /// <summary>
        /// Built once in the constructor from the parser type; every SELECT, UPDATE and VERIFY
        /// query for parsed messages comes from here, so the parser type given to later methods
        /// only changes log text.
        /// </summary>
        private SQLRepository.ISqlRepository parserSqlRepository;

        /// <summary>
        /// Runtime class name, so a derived class prefixes log lines with its own name rather than
        /// this one's.
        /// </summary>
        private string type;
        #endregion

        #region Constructors
        /// <summary>
        /// All arguments are passed through to the base class; the parser type is also used to
        /// choose the query repository.
        /// </summary>
        public DBCommunication(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType)
            : base(id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType)
        {
            this.parserSqlRepository = SqlRepositoryFactory.CreateSqlRepository(parserType);
            this.type = GetType().Name;
        }
        #endregion

        #region Concretes
        /// <summary>
        /// Succeeds only if a trivial statement can be run on the connection.
        /// </summary>
        public bool CheckConnection()
        {
            return this.Execute( "SELECT 1" );
        }

        /// <summary>
        /// Returns the ID of the service row matching name and version, inserting that row if it is
        /// new.
        /// </summary>
        public long GetServiceID( string serviceName, string serviceVersion )
        {
            var parameters = PARAMS.REGISTRATION.GET_SERVICE_ID( ProcessID, serviceName, serviceVersion );

            // The MERGE outputs the new ID on insert and the existing ID on update into a table
            // variable, and the output parameter is then set from it. Running the same name and
            // version twice therefore gives the same ID, with only the modification columns
            // changing.
            this.Execute( "\nDECLARE\n\t@TempData table ( [ServiceID] bigint );\n\nMERGE\n\t[SystemService].[Services] AS [P]\nUSING\n(\n\tSELECT\n\t\t@Name AS [Name]\n\t\t, @Version AS [Version]\n\t\t, @ProcessID AS [ProcessID]\n) AS [T]\nON\n\t[P].[Name] = [T].[Name]\n\tAND\n\t[P].[Version] = [T].[Version]\nWHEN MATCHED THEN\n\tUPDATE\n\t\tSET\n\t\t\t[ModifiedBy] = [T].[ProcessID]\n\t\t\t, [ModifiedOn] = GETUTCDATE()\nWHEN NOT MATCHED THEN\n\tINSERT\n\t(\n\t\t[Name]\n\t\t, [Version]\n\t\t, [CreatedOn]\n\t\t, [CreatedBy]\n\t)\n\tVALUES\n\t(\n\t\t[Name]\n\t\t, [Version]\n\t\t, GETUTCDATE()\n\t\t, [ProcessID]\n\t)\nOUTPUT\n\tCASE\n\t\tWHEN $ACTION = 'INSERT' THEN [INSERTED].[ServiceID]\n\t    WHEN $ACTION = 'UPDATE' THEN [DELETED].[ServiceID]\n\t\tELSE 0\n\tEND\nINTO\n\t@TempData;\n\nSET @ServiceID = ( SELECT [ServiceID] FROM @TempData );\n" ,parameters );

            // The result comes back through the output parameter, so the parameter builder must
            // include one named @ServiceID; it is read after Execute has run.
            return Convert.ToInt64( parameters.First( x => x.ParameterName == "@ServiceID") .Value );

        }
        
        /// <summary>
        /// Same MERGE pattern as GetServiceID, keyed on process and service: a repeat call
        /// reactivates the existing registration, updates its IP and interval, and returns the same
        /// ID.
        /// </summary>
        public long RegisterService(long processID, long serviceID, string supportedType, string supportedMessages, string addressIP, int timerInterval)
        {
            var parameters = PARAMS.REGISTRATION.REGISTER( processID, serviceID, supportedType,supportedMessages, addressIP, timerInterval );

            this.Execute( "\nDECLARE\n\t@TempData table ( [RegisteredServiceID] bigint );\n\nMERGE\n\t[SystemService].[RegisteredServices] AS [P]\nUSING\n(\n\tSELECT\n\t\t@ProcessID AS [ProcessID]\n\t\t, @ServiceID AS [ServiceID]\n\t\t, @SourceIP AS [SourceIP]\n        , @SupportedType AS [SupportedType]\n\t\t, @SupportedMessages AS [SupportedMessages]\n\t\t, @TimeInterval AS [TimeInterval]\n) AS [T]\nON\n\t[P].[ProcessID] = [T].[ProcessID]\n    AND\n    [P].[ServiceID] = [T].[ServiceID]\nWHEN MATCHED THEN\n\tUPDATE\n\t\tSET\n\t\t\t[SourceIP] = [T].[SourceIP]\n\t\t\t, [TimeInterval] = [T].[TimeInterval]\n            , [IsActive] = 1\n            , [ModifiedOn] = GETUTCDATE()\n            , [ModifiedBy] = [T].[ProcessID]\nWHEN NOT MATCHED THEN\n\tINSERT\n\t(\n\t\t[ServiceID]\n\t\t, [ProcessID]\n\t\t, [SourceIP]\n\t\t, [TimeInterval]\n\t\t, [IsActive]\n\t\t, [CreatedOn]\n\t\t, [CreatedBy]\n\t)\n\tVALUES\n\t(\n\t\t[T].[ServiceID]\n\t\t, [T].[ProcessID]\n\t\t, [T].[SourceIP]\n\t\t, [T].[TimeInterval]\n\t\t, 1\n\t\t, GETUTCDATE()\n\t\t, [T].[ProcessID]\n\t)\nOUTPUT\n\tCASE\n\t\tWHEN $ACTION = 'INSERT' THEN [INSERTED].[RegisteredServiceID]\n\t    WHEN $ACTION = 'UPDATE' THEN [DELETED].[RegisteredServiceID]\n\t\tELSE 0\n\tEND\nINTO\n\t@TempData;\n\nSET @RegisteredServiceID = ( SELECT [RegisteredServiceID] FROM @TempData );\n" ,parameters );

            return Convert.ToInt64( parameters.First( x => x.ParameterName == "@RegisteredServiceID") .Value );

        }

        /// <summary>
        /// Marks the registration inactive instead of deleting it, so a later RegisterService for
        /// the same pair finds and reactivates the row.
        /// </summary>
        public bool Unregister(long processID, long serviceID)
        {
            var parameters = PARAMS.REGISTRATION.UNREGISTER( processID, serviceID );

            return this.Execute( "\nUPDATE\n\t[SystemService].[RegisteredServices]\nSET\n\t[IsActive] = 0\n\t, [ModifiedOn] = GETUTCDATE()\n\t, [ModifiedBy] = @ProcessID\nWHERE\n\t[ProcessID] = @ProcessID\n    AND\n    [ServiceID] = @ServiceID;\n" ,parameters );

        }

        /// <summary>
        /// Stamps the registration's LastActive with the current UTC time.
        /// </summary>
        public bool UpdateLastActive(long processID, long serviceID)
        {
            var parameters = PARAMS.REGISTRATION.UPDATE_LAST_ACTIVE( processID, serviceID );

            return this.Execute( "\nUPDATE\n\t[SystemService].[RegisteredServices]\nSET\n\t[LastActive] = GETUTCDATE()\nWHERE\n\t[ProcessID] = @ProcessID\n    AND\n    [ServiceID] = @ServiceID;\n" ,parameters );

        }

        /// <summary>
        /// Claims up to the given number of unclaimed rows, oldest ID first. A row is unclaimed
        /// when its status is null, 0 or 3012. Claiming sets the row's process ID and status 0.
        /// </summary>
        public IEnumerable<Message> GetLocalMessages(int rows)
        {
            // OUTPUT returns the DELETED (pre-update) values, which are unchanged apart from
            // ProcessID and Status. LocalTime is CreatedOn moved by UTC minutes: CreatedOn 10:00
            // with UTC 120 gives 12:00.
            var messages = ReadCollection<Message>( FACTORY.Create2<Message> ,"UPDATE\n\t[IN].[_RAWDATA]\nSET\n\t[ProcessID] = @ProcessID\n\t, [Status] = 0\nOUTPUT\n    [DELETED].[INRawDataID] AS [ID]\n\t, [DELETED].[Data] AS [Body]\n    , [DELETED].[UTC] AS [UTC]\n    , [DELETED].[CreatedOn] AS [UTCTime]\n    , [DELETED].[Type] AS [DataType]\n    , [DELETED].[Source] AS [Source]\n    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]\nWHERE\n\t[INRawDataID] IN\n\t(\n\t\tSELECT TOP( @Rows )\n\t\t\t[INRawDataID]\n\t\tFROM\n\t\t\t[IN].[_RAWDATA] WITH(nolock)\n\t\tWHERE\n\t\t\tISNULL( [Status], 0 ) IN (0, 3012)\n        ORDER BY\n            [INRawDataID] ASC\n\t);", PARAMS.Rows( ProcessID, rows ) );

            // One MD5 instance is reused for every message and disposed once the loop ends.
            using( var md5 = MD5.Create() )
            {
                foreach( var message in messages )
                {
                    // Calculates the checksum for incoming messages:
                    var bytes = Encoding.ASCII.GetBytes( message.Body );
                    // Only the first 8 of the 16 hash bytes are kept, read with the machine's byte
                    // order. ASCII encoding turns non-ASCII characters into '?', so bodies
                    // differing only in such characters get the same checksum.
                    var hash = BitConverter.ToUInt64( md5.ComputeHash( bytes ), 0 );

                    message.Checksum = hash;
                }
            }

            logger.Trace( $"{type}: Transactions to parse {messages.Count()}.", ParserType, ProcessID );
             
            return messages;
        }

        /// <summary>
        /// Claims rows whose local time, CreatedOn plus UTC minutes, falls on the same calendar day
        /// as lastActionDate and earlier than it. With lastActionDate at 14:00, a row at 08:30 that
        /// day matches; 23:50 the day before does not. Status is left unchanged.
        /// </summary>
        public IEnumerable<Message> GetMessagesForReopenCheck(DateTime lastActionDate)
        {
            return ReadCollection<Message>(FACTORY.Create2<Message>, "\nUPDATE\n\t[IN].[_RAWDATA]\nSET\n\t[ProcessID] = @ProcessID\nOUTPUT\n    [DELETED].[INRawDataID] AS [ID]\n\t, [DELETED].[Data] AS [Body]\n    , [DELETED].[UTC] AS [UTC]\n    , [DELETED].[CreatedOn] AS [UTCTime]\n    , [DELETED].[Type] AS [DataType]\n    , [DELETED].[Source] AS [Source]\n    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]\nWHERE\n     datediff(day, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0\n     AND\n     datediff(month, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0\n     AND\n     datediff(year, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0\n     AND\n     DATEADD( minute, [UTC], [CreatedOn] ) < @lastActionDate", PARAMS.ReceiveMessages(ProcessID, lastActionDate));
        }

        /// <summary>
        /// Claims rows with status 1 or 5 whose body starts with the SpyMessage tag and whose
        /// CreatedOn is within the given hours.
        /// </summary>
        public IEnumerable<Message> GetHistoricalMessagesNoGnd(int pastHours)
        {
            // DATEDIFF(hour) counts hour boundaries crossed, not elapsed time. With pastHours 2, a
            // row created at 09:59 compared at 11:01 gives 2 and is excluded after only 62
            // minutes.
            return ReadCollection<Message>( FACTORY.Create2<Message> ,"\nUPDATE\n\t[IN].[_RAWDATA]\nSET\n\t[ProcessID] = @ProcessID\nOUTPUT\n    [DELETED].[INRawDataID] AS [ID]\n\t, [DELETED].[Data] AS [Body]\n    , [DELETED].[UTC] AS [UTC]\n    , [DELETED].[CreatedOn] AS [UTCTime]\n    , [DELETED].[Type] AS [DataType]\n    , [DELETED].[Source] AS [Source]\n    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]\nWHERE\n     ([Status] = 1 OR [Status] = 5)\n     AND\n     [Data] like '<SpyMessage%'\n     AND\n     DATEDIFF(hour, [CreatedOn], GETUTCDATE()) < @PastHours", PARAMS.ReceiveHistoricalMessagesNoGnd( ProcessID, pastHours ) );
        }

        /// <summary>
        /// Like GetHistoricalMessagesNoGnd, but the body may also have one character of any kind
        /// before the tag ('_' is LIKE's single-character wildcard). Rows must be newer than the
        /// given time, which is compared with CreatedOn and not with local time.
        /// </summary>
        public IEnumerable<Message> GetHistoricalMessagesGnd(DateTime lastGndDateTime)
        {
            return ReadCollection<Message>( FACTORY.Create2<Message> ,"\nUPDATE\n\t[IN].[_RAWDATA]\nSET\n\t[ProcessID] = @ProcessID\nOUTPUT\n    [DELETED].[INRawDataID] AS [ID]\n\t, [DELETED].[Data] AS [Body]\n    , [DELETED].[UTC] AS [UTC]\n    , [DELETED].[CreatedOn] AS [UTCTime]\n    , [DELETED].[Type] AS [DataType]\n    , [DELETED].[Source] AS [Source]\n    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]\nWHERE\n     ([Status] = 1 OR [Status] = 5)\n     AND\n     ([Data] like '<SpyMessage%' OR [Data] like '_<SpyMessage%')\n     AND\n     [CreatedOn] > @LastActionDate", PARAMS.ReceiveMessages( ProcessID, lastGndDateTime ) );
        }

        /// <summary>
        /// Claims the newest status-1 row whose body starts with the GNDData tag. Returns null when
        /// no row matches.
        /// </summary>
        public Message GetLastGndMessage()
        {
            return ReadCollection<Message>( FACTORY.Create2<Message> ,"\nUPDATE\n\t[IN].[_RAWDATA]\nSET\n\t[ProcessID] = @ProcessID\nOUTPUT\n    [DELETED].[INRawDataID] AS [ID]\n\t, [DELETED].[Data] AS [Body]\n    , [DELETED].[UTC] AS [UTC]\n    , [DELETED].[CreatedOn] AS [UTCTime]\n    , [DELETED].[Type] AS [DataType]\n    , [DELETED].[Source] AS [Source]\n    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]\nWHERE\n\t[INRawDataID] IN\n\t(\n\t\tSELECT TOP( 1 )\n\t\t\t[INRawDataID]\n\t\tFROM\n\t\t\t[IN].[_RAWDATA] WITH(nolock)\n\t\tWHERE\n\t\t\t[Status] = 1\n        AND\n            [Data] like '<GNDData>%'\n        ORDER BY\n            [CreatedOn] DESC\n\t);", PARAMS.ProcessID( ProcessID ) ).FirstOrDefault();
        }

        /// <summary>
        /// Bulk-inserts all references through the table-valued parameter built by
        /// PrepareReferences, stamping each with this process ID. Returns the Write result and logs
        /// the count on success.
        /// </summary>
        public bool WriteReferences(List<MessageReference> messageReferences)
        {
            if ( Write( "INSERT INTO\n\t[Service].[DataConnections]\n\t(\n\t\t[RawDataID]\n        , [RawDataTable]\n        , [ObjectID]\n        , [BusinessDayKey]\n\t\t, [LocationID]\n        , [ObjectTable]\n        , [ParserType]\n        , [RawDataCreatedOn]\n        , [CreatedBy]\n\t)\nSELECT\n\t[RawDataID]\n    , [RawDataTable]\n    , [ObjectID]\n    , [BusinessDayKey]\n\t, [LocationID]\n    , [ObjectTable]\n    , [ParserType]\n    , [RawDataCreatedOn]\n    , @ProcessID\nFROM\n\t@MessageReferences;" ,PARAMS.PrepareReferences( ProcessID, messageReferences ) ) )
            {
                logger.Trace( $"{type}: Transaction raw data references ({messageReferences.Count}) have been written.", ParserType, ProcessID );

                return true;
            }
            else
            {
                logger.Error( $"{type}: Transaction raw data references have not been written.", ParserType, ProcessID );

                return false;
            }
        }

        /// <summary>
        /// Runs the repository's SELECT query for the message type. Throws NotSupportedException
        /// when none exists, after GetQuery has already logged a warning.
        /// </summary>
        public IEnumerable<Message> GetDCMessages(ParserType parserType, int rows, MessageType messageType, string identification = "")
        {
            var messages = default( IEnumerable<Message> );

            var query = GetQuery( parserType, messageType, QueryType.SELECT );

            if( string.IsNullOrEmpty( query ) )
                throw new NotSupportedException();

            // The parameters supply the process ID, row limit and identification, so each
            // repository query must declare only parameters the builder provides.
            messages = ReadCollection<Message>( FACTORY.Create<Message> ,query, PARAMS.Params( ProcessID, rows, identification ) );

            // The count of messages with IsNew false is logged as the number in waiting status; it
            // appears in the log text only for actions.
            InformationSelect( messageType, messages.Count(), messages.Count( m => m.IsNew == false ) );

            return messages;
        }

        public bool UpdateLocalMessages(IEnumerable<Message> messages)
        {
            var result = Execute( "UPDATE\n\t[IN].[_RAWDATA]\nSET\n\t[Status] = [M].[Status]\n\t, [ModifiedBy] = @ProcessID\n\t, [ModifiedOn] = GETUTCDATE()\nFROM\n\t[IN].[_RAWDATA] AS [T] WITH(nolock)\n\t\tINNER JOIN\n\t\t\t@Messages AS [M]\n\t\t\t\tON [M].[ID] = [T].[INRawDataID];" ,PARAMS.MESSAGE.Update( ProcessID, messages ) );

            if ( !result )
                logger.Error( $"{type}: Transaction's messages have not been updated.", ParserType, ProcessID );

            return result;
        }
        /// <summary>
        /// Async twin of UpdateLocalMessages with identical SQL and logging.
        /// </summary>
        public async Task<bool> UpdateLocalMessagesAsync(IEnumerable<Message> messages)
        {
            var result = await ExecuteAsync( "UPDATE\n\t[IN].[_RAWDATA]\nSET\n\t[Status] = [M].[Status]\n\t, [ModifiedBy] = @ProcessID\n\t, [ModifiedOn] = GETUTCDATE()\nFROM\n\t[IN].[_RAWDATA] AS [T] WITH(nolock)\n\t\tINNER JOIN\n\t\t\t@Messages AS [M]\n\t\t\t\tON [M].[ID] = [T].[INRawDataID];"  ,PARAMS.MESSAGE.Update( ProcessID, messages ) );

            if ( !result )
                logger.Error( $"{type}: Transaction's messages have not been updated.", ParserType, ProcessID );

            return result;
        }
        /// <summary>
        /// Takes the message type from the first message, so every message in the batch must share
        /// that type. An empty sequence makes First() throw. Returns false without touching the
        /// database when the repository has no UPDATE query.
        /// </summary>
        public bool UpdateDCMessages(ParserType parserType, IEnumerable<Message> messages)
        {
            var result = false;

            var query = GetQuery( parserType, messages.First().MessageType, QueryType.UPDATE);

            if ( !string.IsNullOrEmpty( query ) )
            {
                result = Execute( query, PARAMS.MESSAGE.Update( ProcessID, messages ) );

                InformationUpdate( messages.First().MessageType, messages.Count(), result );
            }

            return result;
        }

        /// <summary>
        /// Runs every VERIFY query from the repository in order. The returned value is the result
        /// of the last query run, and false when there are none.
        /// </summary>
        public bool VerifyDCMessages(ParserType parserType)
        {
            var result = false;

            var verifyQueries = GetVerify( parserType, QueryType.VERIFY);

            if ( verifyQueries.Count > 0 )
            {
                foreach (string verifyQuery in verifyQueries)
                {
                    // Each run is logged as UNKNOWN because verify queries are not tied to one
                    // message type.
                    result = Execute( verifyQuery, PARAMS.ProcessID( ProcessID ), out int rowAffected);

                    InformationVerify( MessageType.UNKNOWN, rowAffected, result );
                }
            }

            return result;
        }

        /// <summary>
        /// Sets IsSent on each listed raw row. IDs of -1 are skipped by the WHERE clause, so
        /// callers can pass -1 for messages without a raw row.
        /// </summary>
        public bool UpdateLocalMessagesAsSent(long[] rawDataIDs)
        {
            var result = Execute( "UPDATE\n\t[IN].[_RAWDATA]\nSET\n\t[IsSent] = 1\n\t, [ModifiedBy] = @ProcessID\n\t, [ModifiedOn] = GETUTCDATE()\nFROM\n\t[IN].[_RAWDATA] AS [T] WITH(nolock)\n\t\tINNER JOIN\n\t\t\t@Keys AS [K]\n\t\t\t\tON [K].[ID] = [T].[INRawDataID]\n                WHERE [K].[ID] != -1;" ,PARAMS.MESSAGE.UpdateAsSent( ProcessID, rawDataIDs ) );

            if ( !result )
                logger.Error( $"{type}: Message's ids has not been updated as sent.", ParserType, ProcessID );

            return result;
        }
        /// <summary>
        /// Releases rows that a process claimed but never sent, with status 0 or 1, by clearing
        /// ProcessID and Status. ISNULL in the claim filter treats the cleared status as 0, so
        /// GetLocalMessages picks these rows up again.
        /// </summary>
        public bool VerifyLocalMessages()
        {
            var result = Execute( "\nIF EXISTS\n(\n    SELECT 1\n    FROM\n        [IN].[_RAWDATA] WTH(nolock)\n    WHERE\n        [ProcessID] IS NOT NULL\n        AND\n        [Status] IN ( 0, 1 )\n        AND\n        [IsSent] IS NULL\n)\nBEGIN\n    UPDATE\n        [IN].[_RAWDATA]\n    SET\n        [ProcessID] = NULL\n        , [Status] = NULL\n        , [ModifiedBy] = @ProcessID\n        , [ModifiedOn] = GETUTCDATE()\n    WHERE\n        [ProcessID] IS NOT NULL\n        AND\n        [Status] IN ( 0, 1 )\n        AND\n        [IsSent] IS NULL\nEND\n", PARAMS.ProcessID( ProcessID ), out int rowAffected );

            if ( result )
            {
                // A row count of -1 is shown as 0.
                logger.Information( $"{type}: Verify messages succeeded. Rows affected {( rowAffected == -1 ? 0 : rowAffected )}." );
            }
            else
            {
                logger.Error( $"{type}: Verify messages failed." );
            }

            return result;
        }
        /// <summary>
        /// Wider reset than VerifyLocalMessages, with no parameters: every unsent row carrying any
        /// process ID or any status, from any process, goes back to null, and its modification
        /// stamps are cleared too.
        /// </summary>
        public bool UpdateRadiant()
        {
            var result = Execute( "UPDATE\n\t[IN].[_RAWDATA]\nSET\n\t[Status] = NULL\n    , [ProcessID] = NULL\n\t, [ModifiedBy] = NULL\n\t, [ModifiedOn] = NULL\nWHERE [IsSent] IS NULL \n    AND ( [ProcessID] IS NOT NULL \n        OR [Status] IS NOT NULL );");

            if ( result )
            {
                logger.Information( $"{type}: Update messages succeeded. Rows affected",
                    ParserType,
                    ProcessID );
            }
            else
            {
                logger.Error( $"{type}: Messages have not been updated as sent.", ParserType, ProcessID );
            }

            return result;
        }
        #endregion

        #region Misc
        /// <summary>
        /// Reads, without claiming, the lowest-ID row whose status is not 3010, returning its ID
        /// and Type column as a tuple.
        /// </summary>
        public (long ID, string Name) GetParserTypeByMessageType()
        {
            return ReadOneRow<(long ID, string Name)>( FACTORY.Create<(long ID, string Name)>, "SELECT TOP ( 1 )\n    [INRawDataID] AS [ID]\n    , [Type] AS [Name]\nFROM\n    [IN].[_RAWDATA] WITH(nolock)\nWHERE\n    ISNULL( [Status], 0 ) <> 3010\nORDER BY\n    [INRawDataID] ASC;" );
        }

        public Message GetFirstMessage()
        {
            // Uses the same filter and order as GetLocalMessages but only reads. No process ID is
            // stamped and no checksum is computed, so the row stays claimable.
            return ReadOneRow<Message>( FACTORY.Create2<Message>, "SELECT TOP ( 1 )\n    [INRawDataID] AS [ID]\n\t, [Data] AS [Body]\n    , [UTC] AS [UTC]\n    , [CreatedOn] AS [UTCTime]\n    , [Type] AS [DataType]\n    , [Source] AS [Source]\n    , DATEADD( minute, [UTC], [CreatedOn] ) AS [LocalTime]\nFROM\n    [IN].[_RAWDATA] WITH(nolock)\nWHERE \n    ISNULL( [Status], 0 ) IN (0, 3012)\nORDER BY\n    [INRawDataID] ASC;" );
        }
        [Obsolete]
        public void SetParserTypeAsUnknown(RawData rawData)
        {
            // Status 3010 is the value that GetParserTypeByMessageType skips, so a row set here is
            // passed over by it.
            Execute("UPDATE\n    [IN].[_RAWDATA]\nSET\n    [Status] = 3010\nWHERE\n    [INRawDataID] = @ID;", PARAMS.ID(ProcessID, rawData.INRawDataID));

        }
        #endregion

        #region Statuses
        /// <summary>
        /// Overwrites both status and process ID of one raw row, using the process ID argument and
        /// not this instance's own.
        /// </summary>
        public void UpdateMessageStatus(long INRawDataID, long processID, MessageStatus messageStatus)
        {
            Execute("UPDATE\n    [IN].[_RAWDATA]\nSET\n    [Status] = @STATUS,\n    [ProcessID] = @ProcessID\nWHERE\n    [INRawDataID] = @ID;", PARAMS.MessageStatus(INRawDataID, messageStatus, processID));
        }
        #endregion

        #region Error
        /// <summary>
        /// Inserts an error row linked to the registration. The service ID goes to the parameter
        /// builder, but the INSERT names no service column.
        /// </summary>
        public void WriteError(long processID, long serviceID, long registeredServiceID, Exception exception)
        {
            WriteError( "\nINSERT INTO\n\t[SystemService].[Logs]\n\t(\n\t\t[RegisteredServiceID]\n\t\t, [IsError]\n\t\t, [Message]\n        , [Source]\n\t\t, [StackTrace]\n\t\t, [CreatedBy]\n\t)\nVALUES\n(\n\t@RegisteredServiceID\n\t, 1\n\t, @Message\n\t, @Source\n\t, @StackTrace\n\t, @ProcessID\n);\n",PARAMS.EXCEPTION.Insert( processID, serviceID, registeredServiceID, exception ) );
        }

        /// <summary>
        /// Same as the shorter overload, plus the message's type, ID, location, device and body, so
        /// the failing input can be found from the log.
        /// </summary>
        public void WriteError(long processID, long serviceID, long registeredServiceID, Exception exception, Message message)
        {
            WriteError("\nINSERT INTO\n\t[SystemService].[Logs]\n\t(\n\t\t[RegisteredServiceID]\n\t\t, [IsError]\n\t\t, [Message]\n        , [Source]\n\t\t, [StackTrace]\n        , [MessageType]\n\t    , [MessageID]\n\t    , [LocationID]\n\t    , [DeviceID]\n\t    , [Body]\n\t\t, [CreatedBy]\n\t)\nVALUES\n(\n\t@RegisteredServiceID\n\t, 1\n\t, @Message\n\t, @Source\n\t, @StackTrace\n    , @MessageType\n\t, @MessageID\n\t, @LocationID\n\t, @DeviceID\n\t, @Body\n\t, @ProcessID\n);\n", PARAMS.EXCEPTION.Insert(processID, serviceID, registeredServiceID, exception, message));
        }
        #endregion

        #region Private
        /// <summary>
        /// Lets callers test for a SELECT query before calling GetDCMessages, which throws when
        /// none exists; logs a warning when it is missing.
        /// </summary>
        public bool CheckIfSelectQueryExist(ParserType parserType, MessageType messageType)
        {
            return CheckIfQueryExist(parserType, messageType, QueryType.SELECT);
        }

        private bool CheckIfQueryExist(ParserType parserType, MessageType messageType, QueryType queryType)
        {
            var query = parserSqlRepository.GetQuery(messageType, queryType);

            if (!string.IsNullOrEmpty(query))
                return true;

            logger.Warning($"{type}: No {messageType}.{queryType} query for parser {parserType}! Add proper string to the parser class.",
                parserType,
                    ProcessID);

            return false;
        }
 
        /// <summary>
        /// Returns the repository's query as is, which may be null or empty; callers decide whether
        /// that is an error, and a warning is logged either way.
        /// </summary>
        private string GetQuery(ParserType parserType, MessageType messageType, QueryType queryType)
        {
            var query = parserSqlRepository.GetQuery(messageType, queryType);

            if (string.IsNullOrEmpty(query))
            {
                logger.Warning($"{type}: No {messageType}.{queryType} query for parser {parserType}! Add proper string to the parser class.",
                    parserType,
                    ProcessID);
            }

            return query;
        }

        /// <summary>
        /// Returns the repository's list even when empty, so VerifyDCMessages runs nothing and
        /// returns false.
        /// </summary>
        private IList<string> GetVerify(ParserType parserType, QueryType queryType)
        {
            var query = parserSqlRepository.GetQueries(queryType);

            if ( query.Count == 0 )
            {
                logger.Warning( $"{type}: No {queryType} query for parser {parserType}! Add proper string to the parser class.",
                    parserType,
                    ProcessID);
            }

            return query;
        }
 
        /// <summary>
        /// Only five message types produce a trace; REPORT and UNKNOWN fall to the default and log
        /// nothing.
        /// </summary>
        private void InformationSelect(MessageType messageType, int count, int waiting = 0)
        {
            switch (messageType)
            {
                case MessageType.ACTION:
                    logger.Trace($"{type}: Actions to parse {count}, including {waiting} with waiting status.",
                        ParserType,
                            ProcessID);
                    break;
                case MessageType.CASH_OPERATION:
                    logger.Trace($"{type}: Cash operations to parse {count}.",
                            ParserType,
                            ProcessID);
                    break;
                case MessageType.DATA:
                    logger.Trace($"{type}: Data to parse {count}.",
                            ParserType,
                            ProcessID);
                    break;
                case MessageType.TRANSACTION:
                    logger.Trace($"{type}: Transactions to parse {count}.",
                            ParserType,
                            ProcessID);
                    break;
                case MessageType.TIME_CLOCK:
                    logger.Trace($"{type}: Time clocks to parse {count}.",
                            ParserType,
                            ProcessID);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks success or failure text by message type. Failure texts carry no class-name prefix,
        /// and a type outside the cases leaves an empty string, which is still traced.
        /// </summary>
        private void InformationUpdate(MessageType messageType, int count, bool result)
        {
            var logText = string.Empty;

            switch (messageType)
            {
                case MessageType.ACTION:
                    logText = result ? $"{type}: Action's messages ({count}) have been updated."
                        : $"Action's messages have not been updated.";
                    break;
                case MessageType.CASH_OPERATION:
                    logText = result ? $"{type}: Cash operation's messages ({count}) have been updated."
                        : $"Cash operation's messages have not been updated.";
                    break;
                case MessageType.DATA:
                    logText = result ? $"{type}: Data's messages ({count}) have been updated."
                        : $"Data's messages have not been updated.";
                    break;
                case MessageType.TRANSACTION:
                    logText = result ? $"{type}: Transaction's messages ({count}) have been updated."
                        : $"Transaction's messages have not been updated.";
                    break;
                case MessageType.TIME_CLOCK:
                    logText = result ? $"{type}: Time clock's messages ({count}) have been updated."
                        : $"Time clock's messages have not been updated.";
                    break;
                case MessageType.REPORT:
                    logText = result ? $"{type}: Report's messages ({count}) have been updated."
                        : $"Report's messages have not been updated.";
                    break;
                case MessageType.UNKNOWN:
                    logText = result ? $"{type}: Unknown messages ({count} have been updated."
                        : $"Unknown messages have not been updated.";
                    break;
                default:
                    break;
            }

            logger.Trace(logText);
        }

        /// <summary>
        /// A count of -1 is shown as 0; VerifyDCMessages calls this with UNKNOWN only, so that
        /// branch is the one used here.
        /// </summary>
        private void InformationVerify(MessageType messageType, int count, bool result)
        {
            var logText = string.Empty;

            switch (messageType)
            {
                case MessageType.ACTION:
                    logText = result ? $"{type}: Verify action's messages succeeded. Rows affected {( count == -1 ? 0 : count )}."
                        : $"Action's messages have not been updated.";
                    break;
                case MessageType.CASH_OPERATION:
                    logText = result ? $"{type}: Verify cash operatio's messages succeeded. Rows affected {( count == -1 ? 0 : count )}."
                        : $"Action's messages have not been updated.";
                    break;
                case MessageType.DATA:
                    logText = result ? $"{type}: Verify data's messages succeeded. Rows affected {( count == -1 ? 0 : count )}."
                        : $"Action's messages have not been updated.";
                    break;
                case MessageType.TRANSACTION:
                    logText = result ? $"{type}: Verify transaction's messages succeeded. Rows affected {( count == -1 ? 0 : count )}."
                        : $"Action's messages have not been updated.";
                    break;
                case MessageType.TIME_CLOCK:
                    logText = result ? $"{type}: Verify time clock's messages succeeded. Rows affected {( count == -1 ? 0 : count )}."
                        : $"Action's messages have not been updated.";
                    break;
                case MessageType.UNKNOWN:
                    logText = result ? $"{type}: Verify messages succeeded. Rows affected {( count == -1 ? 0 : count )}."
                        : $" Messages have not been updated.";
                    break;
                default:
                    break;
            }

            logger.Trace(logText);
        }
        #endregion
    }
}
