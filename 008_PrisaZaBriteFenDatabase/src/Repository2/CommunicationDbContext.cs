/*
 * Wraps SQL Server access to the [IN].[_RAWDATA] table for one parsing process. Rows are claimed
 * by stamping them with this context's ProcessID and read back as Message or RawData objects;
 * claimed messages then get a status update, are marked as sent, or have references written to
 * [Service].[DataConnections]. Queries for parser-specific message types are not written inline
 * but fetched from an ISqlRepository picked by ParserType in the constructor, and every statement
 * runs through the base DbContext's Read, ReadSingle and Execute helpers. Status updates match
 * rows by the IDs that the reads returned, so they act on messages obtained earlier. Most write
 * methods catch exceptions, log them and return false or nothing instead of rethrowing.
 */
using PrisaZa.BriteFen.Database.SQLRepository;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using PrisaZa.BriteFen.Database.SQLRepository.Enums;
namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Each instance is tied to one ProcessID and one ParserType for its whole life; the ProcessID
    /// is what marks claimed rows and fills ModifiedBy and CreatedBy in every write below.
    /// </summary>
    public class CommunicationDbContext : DbContext
    {
        /// <summary>
        /// Passes the name "Communication" to the base along with the retry settings, and builds
        /// the parser-specific query repository from the same parserType.
        /// </summary>
        public CommunicationDbContext(long processID, string connectionString, int commandTimeout, int commandTimeoutInterval, ParserType parserType, int databaseConnectionTries, int delayAfterDatabaseError) : 
            base(processID, connectionString, commandTimeout, commandTimeoutInterval, parserType, "Communication", databaseConnectionTries, delayAfterDatabaseError)
        {
            // The SELECT, UPDATE and VERIFY queries used by GetDCMessages, UpdateDCMessages and
            // VerifyDCMessages all come from this repository, so a ParserType with no query for a
            // message type leaves those calls without SQL.
            _parserSqlRepository = SqlRepositoryFactory.CreateSqlRepository(parserType);
        }

        public ICollection<Message> GetLocalMessages(int rowsCount)
        {
            // A single UPDATE with OUTPUT claims the rows and returns their pre-update values in
            // one statement, so two processes never both receive a row through this call. Only
            // rows with Status null, 0 or 3012 are picked, except rows at Status 0 that another
            // process has claimed, lowest INRawDataID first, up to @Rows; claimed rows get this
            // ProcessID and Status 0.
            var messages = Read<Message>(
                "UPDATE\n" +
                "    [IN].[_RAWDATA]\n" +
                "SET\n" +
                "    [ProcessID] = @ProcessID\n" +
                "    , [Status] = 0\n" +
                "OUTPUT\n" +
                "    [DELETED].[INRawDataID] AS [ID]\n" +
                "    , [DELETED].[Data] AS [Body]\n" +
                "    , [DELETED].[UTC] AS [UTC]\n" +
                "    , [DELETED].[CreatedOn] AS [UTCTime]\n" +
                "    , [DELETED].[Type] AS [DataType]\n" +
                "    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]\n" +
                "WHERE\n" +
                "    [INRawDataID] IN\n" +
                "    (\n" +
                "        SELECT TOP( @Rows )\n" +
                "            [INRawDataID]\n" +
                "        FROM\n" +
                "            [IN].[_RAWDATA] WITH(nolock)\n" +
                "        WHERE\n" +
                "            ISNULL( [Status], 0 ) IN (0, 3012)\n" +
                "            AND ( [Status] IS NULL OR [Status] <> 0 OR ISNULL( [ProcessID], @ProcessID ) = @ProcessID )\n" +
                "        ORDER BY\n" +
                "            [INRawDataID] ASC\n" +
                "    );",
                SqlParameterFactory.MessageRows(ProcessID, rowsCount));

            // One MD5 instance is reused for the whole batch; disposing it after the loop is safe
            // because the checksums are already stored on the messages.
            using (MD5 md5 = MD5.Create())
                foreach (Message message in messages)
                {
                    // Encoding.ASCII turns every non-ASCII character into '?', so bodies that
                    // differ only in such characters hash the same; a null Body makes GetBytes
                    // throw and the whole call fails after the rows are already claimed.
                    byte[] bytes = Encoding.ASCII.GetBytes(message.Body);
                    // Only the first 8 of the 16 hash bytes are kept, read in the machine's byte
                    // order, so the checksum is a 64-bit fingerprint and not the full MD5 value.
                    ulong checksum = BitConverter.ToUInt64(md5.ComputeHash(bytes), 0);
                    message.Checksum = checksum;
                }

            LogTrace(string.Format("Transactions to parse: {0}.", messages.Count));

            return messages;
        }

        /// <summary>
        /// Claims the rows whose local time (CreatedOn plus UTC minutes) falls on the same calendar
        /// day as lastActionDate and strictly before it. Example: with lastActionDate at 14:00, a
        /// row with CreatedOn 10:00 and UTC 120 has local time 12:00 on that day and is returned,
        /// while one at 23:00 the day before is not.
        /// </summary>
        public ICollection<Message> GetMessagesForReopenCheck(DateTime lastActionDate)
        {
            // Unlike GetLocalMessages this sets only ProcessID, leaving Status unchanged, has no
            // TOP limit, and ignores Status and any ProcessID already on the row, so rows held by
            // another process are taken over too.
            return Read<Message>(
                 "\n" +
                        "UPDATE\n" +
                        "    [IN].[_RAWDATA]\n" +
                        "SET\n" +
                        "    [ProcessID] = @ProcessID\n" +

                        "OUTPUT\n" +
                        "    [DELETED].[INRawDataID] AS [ID]\n" +
                        "    , [DELETED].[Data] AS [Body]\n" +
                        "    , [DELETED].[UTC] AS [UTC]\n" +
                        "    , [DELETED].[CreatedOn] AS [UTCTime]\n" +
                        "    , [DELETED].[Type] AS [DataType]\n" +
                        "    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]\n" +
                        "WHERE\n" +
                        "     datediff(day, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0\n" +
                        "     AND\n" +
                        "     datediff(month, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0\n" +
                        "     AND\n" +
                        "     datediff(year, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0\n" +
                        "     AND\n" +
                        "     DATEADD( minute, [UTC], [CreatedOn] ) < @lastActionDate",
                SqlParameterFactory.MessagesForLastActionDate(ProcessID, lastActionDate));
        }

        /// <summary>
        /// Returns true only when the repository yields a non-blank SELECT for the type; callers
        /// can test this before GetDCMessages, which would otherwise run a null or empty query.
        /// </summary>
        public bool CheckIfSelectQueryExist(MessageType messageType)
        {
            var query = _parserSqlRepository.GetQuery(messageType, QueryType.SELECT);
            return !string.IsNullOrWhiteSpace(query);
        }

        /// <summary>
        /// The rows returned, their columns and whether they are claimed depend entirely on the
        /// repository query; this method supplies only ProcessID, the row limit and identification,
        /// which defaults to an empty string.
        /// </summary>
        public ICollection<Message> GetDCMessages(int rowsCount, MessageType messageType, string identification = "")
        {
            var query = _parserSqlRepository.GetQuery(messageType, QueryType.SELECT);
            var messages = Read<Message>(query, SqlParameterFactory.MessageRowsWithIdentification(ProcessID, rowsCount, identification));

            // Messages whose IsNew is false are counted as "waiting", but only the ACTION log line
            // shows that number.
            InformationSelect(messageType, messages.Count, messages.Count(m => !m.IsNew));

            return messages;
        }

        public async Task<bool> UpdateLocalMessagesAsync(ICollection<Message> messages)
        {
            bool result = true;

            try
            {
                await ExecuteAsync(
                    "UPDATE\n" +
                    "    [IN].[_RAWDATA]\n" +
                    "SET\n" +
                    "    [Status] = [M].[Status]\n" +
                    "    , [ModifiedBy] = @ProcessID\n" +
                    "    , [ModifiedOn] = GETUTCDATE()\n" +
                    "FROM\n" +
                    "    [IN].[_RAWDATA] AS [T] WITH(nolock)\n" +
                    "        INNER JOIN\n" +
                    "            @Messages AS [M]\n" +
                    "                ON [M].[ID] = [T].[INRawDataID];",
                    SqlParameterFactory.MessagesUpdate(ProcessID, messages));
            }
            catch (Exception e)
            {
                // Any failure, including a timeout or bad parameter, is logged and turned into
                // false; the caller must check the result because nothing is rethrown.
                result = false;
                LogError(string.Format("Transaction's messages have not been updated. Error message: {0}", e.Message), e);
            }

            return result;
        }

        /// <summary>
        /// The parserType argument is not read here; the query comes from the repository chosen in
        /// the constructor.
        /// </summary>
        public bool UpdateDCMessages(ParserType parserType, ICollection<Message> messages)
        {
            bool result = true;
            // The UPDATE query is chosen from the first message's type, so the collection is
            // expected to hold one message type only; an empty collection makes First throw
            // InvalidOperationException here, outside the try.
            var query = _parserSqlRepository.GetQuery(messages.First().MessageType, QueryType.UPDATE);
            
            try
            {
                Execute(query, SqlParameterFactory.MessagesUpdate(ProcessID, messages));

            }
            catch (Exception)
            {
                // The exception is discarded without logging, so only the false result and the
                // "have not been updated" trace line record the failure.
                result = false;
            }

            // Logged for both outcomes, after the try, so the trace always shows the count that
            // was attempted.
            InformationUpdate(messages.First().MessageType, messages.Count, result);
            return result;
        }

        /// <summary>
        /// Runs every VERIFY query from the repository in order with only ProcessID as a parameter
        /// and logs each affected-row count.
        /// </summary>
        public bool VerifyDCMessages()
        {
            bool result = true;

           

            try
            { 
                var queries = _parserSqlRepository.GetQueries(QueryType.VERIFY);
                foreach (var q in queries)
                {
                    // An exception in any query ends the loop, so later VERIFY queries are skipped
                    // and the method returns false.
                    var count = Execute(q, SqlParameterFactory.ProcessID(ProcessID));
                    InformationVerify(MessageType.UNKNOWN, count, result);
                }

            }
            catch (Exception e)
            {
                LogError("Can't verify messages.", e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Sets IsSent on the raw data rows whose IDs are given. IDs of -1 are skipped, so they can
        /// stand in the array without matching any row.
        /// </summary>
        public bool UpdateLocalMessagesAsSent(long[] rawDataIds)
        {
            bool result = true;

            try
            {
                // The statement itself lives in SQL2.LOCAL.UPDATE_SENT; this method only builds
                // its parameters from ProcessID and the ID array and turns failures into false.
                Execute(SQL2.LOCAL.UPDATE_SENT, SqlParameterFactory.MessagesUpdateAsSent(ProcessID, rawDataIds));

            }
            catch (Exception e)
            {
                // The error is logged with its message and the exception, and the rows stay
                // unmarked, so a caller that ignores false may send the same messages again.
                result = false;
                LogError(string.Format("Message's ids has not been updated as sent. Error message: {0}", e.Message), e);
            }

            return result;
        }

        /// <summary>
        /// Releases every claimed row with Status 0 or 1 and IsSent null by clearing ProcessID and
        /// Status, so GetLocalMessages can claim it again, and logs the row count the command
        /// returns. It affects rows of all processes. Errors are logged and not rethrown.
        /// </summary>
        public void VerifyLocalMessages()
        {

            try
            {
               
                int count = Execute(
                    "\n" +
                    "IF EXISTS\n" +
                    "(\n" +
                    "    SELECT 1\n" +
                    "    FROM\n" +
                    "        [IN].[_RAWDATA] WTH(nolock)\n" +
                    "    WHERE\n" +
                    "        [ProcessID] IS NOT NULL\n" +
                    "        AND\n" +
                    "        [Status] IN ( 0, 1 )\n" +
                    "        AND\n" +
                    "        [IsSent] IS NULL\n" +
                    ")\n" +
                    "BEGIN\n" +
                    "    UPDATE\n" +
                    "        [IN].[_RAWDATA]\n" +
                    "    SET\n" +
                    "        [ProcessID] = NULL\n" +
                    "        , [Status] = NULL\n" +
                    "        , [ModifiedBy] = @ProcessID\n" +
                    "        , [ModifiedOn] = GETUTCDATE()\n" +
                    "    WHERE\n" +
                    "        [ProcessID] IS NOT NULL\n" +
                    "        AND\n" +
                    "        [Status] IN ( 0, 1 )\n" +
                    "        AND\n" +
                    "        [IsSent] IS NULL\n" +
                    "END\n",
                    SqlParameterFactory.ProcessID(ProcessID));

                LogInformation(string.Format("Verify messages succeeded. Rows affected {0}.", count));

            }
            catch (Exception e)
            {
               

                LogError(string.Format("Verify messages failed. Error message: {0}", e.Message), e);
            }
        }

        /// <summary>
        /// Peeks at the oldest row that GetLocalMessages could pick, applying the same Status
        /// filter, but claims nothing and ignores ProcessID, so another process may take the row
        /// before it is used. The result depends on ReadSingle when no row matches.
        /// </summary>
        public RawData GetFirstMessage()
        {
            return ReadSingle<RawData>(
                "SELECT TOP ( 1 )\n" +
                "    [INRawDataID] AS [ID]\n" +
                "    , [Data] AS [Body]\n" +
                "    , [UTC] AS [UTC]\n" +
                "    , [CreatedOn] AS [UTCTime]\n" +
                "    , [Type] AS [DataType]\n" +
                "    , DATEADD( minute, [UTC], [CreatedOn] ) AS [LocalTime]\n" +
                "FROM\n" +
                "    [IN].[_RAWDATA] WITH(nolock)\n" +
                "WHERE \n" +
                "    ISNULL( [Status], 0 ) IN (0, 3012)\n" +
                "ORDER BY\n" + 
                "    [INRawDataID] ASC;",
                null);
        }

        /// <summary>
        /// Sets Status 3010 on one row by its INRawDataID without checking or changing ProcessID.
        /// </summary>
        [Obsolete]
        public void SetParserTypeAsUnknown(RawData data)
        {
            Execute(
                "UPDATE\n" +
                "    [IN].[_RAWDATA]\n" +
                "SET\n" +
                "    [Status] = 3010\n" +
                "WHERE\n" +
                "    [INRawDataID] = @ID;",
                SqlParameterFactory.MessageID(ProcessID, data.INRawDataID));
        }

        /// <summary>
        /// A direct pass-through to Read&lt;Message&gt; that adds no claiming, checksum or logging.
        /// </summary>
        private ICollection<Message> ReadLocalMessages(string sqlQuery, object parameters)
        {
            return Read<Message>(sqlQuery, parameters);
        }

        /// <summary>
        /// Only ACTION reports the waiting count; REPORT, UNKNOWN and any other type fall through
        /// the switch and log nothing.
        /// </summary>
        private void InformationSelect(MessageType messageType, int count, int waiting = 0)
        {
            switch (messageType)
            {
                case MessageType.ACTION:
                    LogTrace(string.Format("Actions to parse {0}, including {1} with waiting status.", count, waiting));
                    break;
                case MessageType.CASH_OPERATION:
                    LogTrace(string.Format("Cash operations to parse {0}.", count));
                    break;
                case MessageType.DATA:
                    LogTrace(string.Format("Data to parse {0}.", count));
                    break;
                case MessageType.TRANSACTION:
                    LogTrace(string.Format("Transactions to parse {0}.", count));
                    break;
                case MessageType.TIME_CLOCK:
                    LogTrace(string.Format("Time clocks to parse {0}.", count));
                    break;
            }
        }

        /// <summary>
        /// Builds one trace line per message type, choosing the success text with the count or the
        /// failure text; a type not listed leaves message empty and an empty line is traced.
        /// </summary>
        private void InformationUpdate(MessageType messageType, int count, bool result)
        {
            string message = string.Empty;

            switch (messageType)
            {
                case MessageType.ACTION:
                    message = result ? string.Format("Action's messages ({0}) have been updated.", count) : "Action's messages have not been updated.";
                    break;
                case MessageType.CASH_OPERATION:
                    message = result ? string.Format("Cash operation's messages ({0}) have been updated.", count) : "Cash operation's messages have not been updated.";
                    break;
                case MessageType.DATA:
                    message = result ? string.Format("Data's messages ({0}) have been updated.", count) : "Data's messages have not been updated.";
                    break;
                case MessageType.TRANSACTION:
                    message = result ? string.Format("Transaction's messages ({0}) have been updated.", count) : "Transaction's messages have not been updated.";
                    break;
                case MessageType.TIME_CLOCK:
                    message = result ? string.Format("Time clock's messages ({0}) have been updated.", count) : "Time clock's messages have not been updated.";
                    break;
                case MessageType.REPORT:
                    message = result ? string.Format("Report's messages ({0}) have been updated.", count) : "Report's messages have not been updated.";
                    break;
                case MessageType.UNKNOWN:
                    message = result ? string.Format("Unknown messages ({0} have been updated.", count) : "Unknown messages have not been updated.";
                    break;
            }

            LogTrace(message);
        }

        /// <summary>
        /// A count of -1 is shown as 0 in every success line; on failure each typed case falls back
        /// to a fixed text. VerifyDCMessages always passes UNKNOWN, so only that case is reached
        /// from this class.
        /// </summary>
        private void InformationVerify(MessageType messageType, int count, bool result)
        {
            string message = string.Empty;

            switch (messageType)
            {
                case MessageType.ACTION:
                    message = result ? string.Format("Verify action's messages succeeded. Rows affected {0}.", count == -1 ? 0 : count) : "Action's messages have not been updated.";
                    break;
                case MessageType.CASH_OPERATION:
                    message = result ? string.Format("Verify cash operatio's messages succeeded. Rows affected {0}.", count == -1 ? 0 : count) : "Action's messages have not been updated.";
                    break;
                case MessageType.DATA:
                    message = result ? string.Format("Verify data's messages succeeded. Rows affected {0}.", count == -1 ? 0 : count) : "Action's messages have not been updated.";
                    break;
                case MessageType.TRANSACTION:
                    message = result ? string.Format("Verify transaction's messages succeeded. Rows affected {0}.", count == -1 ? 0 : count) : "Action's messages have not been updated.";
                    break;
                case MessageType.TIME_CLOCK:
                    message = result ? string.Format("Verify time clock's messages succeeded. Rows affected {0}.", count == -1 ? 0 : count) : "Action's messages have not been updated.";
                    break;
                case MessageType.UNKNOWN:
                    message = result ? string.Format("Verify messages succeeded. Rows affected {0}.", count == -1 ? 0 : count) : " Messages have not been updated.";
                    break;
            }

            LogTrace(message);
        }

        public bool WriteReferences(List<MessageReference> messageReferences)
        {
            try
            {
                Execute(
                    "INSERT INTO\n" +
                    "    [Service].[DataConnections]\n" +
                    "    (\n" +
                    "        [RawDataID]\n" +
                    "        , [RawDataTable]\n" +
                    "        , [ObjectID]\n" +
                    "        , [BusinessDayKey]\n" +
                    "        , [LocationID]\n" +
                    "        , [ObjectTable]\n" +
                    "        , [ParserType]\n" +
                    "        , [RawDataCreatedOn]\n" +
                    "        , [CreatedBy]\n" +
                    "    )\n" +
                    "SELECT\n" +
                    "    [RawDataID]\n" +
                    "    , [RawDataTable]\n" +
                    "    , [ObjectID]\n" +
                    "    , [BusinessDayKey]\n" +
                    "    , [LocationID]\n" +
                    "    , [ObjectTable]\n" +
                    "    , [ParserType]\n" +
                    "    , [RawDataCreatedOn]\n" +
                    "    , @ProcessID\n" +
                    "FROM\n" +
                    "    @MessageReferences;",

                    SqlParameterFactory.PrepareReferences(ProcessID, messageReferences));

                // The logged count is the list length, not a count returned by the database.
                LogTrace(string.Format("Transaction raw data references ({0}) have been written.", messageReferences.Count));
                return true;
            }
            catch (Exception e)
            {
                LogError(string.Format("Transaction raw data references have not been written. Exception: {0}", e.Message), e);
                return false;
            }
        }

        #region Private Members
        /// <summary>
        /// Assigned once in the constructor and only read afterwards.
        /// </summary>
        private ISqlRepository _parserSqlRepository;
        #endregion
    }
}
