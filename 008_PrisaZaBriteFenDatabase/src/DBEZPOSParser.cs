/*
 * Writes text overlay lines into the ezCamera TextInformation table as an upsert. Each method
 * sends one T-SQL batch, with parameters from PARAMS.EZPOSPARSER, to the inherited Execute and
 * returns its bool. The batch looks for a row with the same date, register, camera and command
 * whose left-trimmed message agrees in its first 70 characters; it updates that row's Message if
 * found and inserts a new row otherwise. SendTextOverlay always uses command 't', while
 * SendLocalTextOverlay uses the caller's mode.
 */
using System.Data.SqlClient;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Database.SQLRepository;

namespace PrisaZa.BriteFen.Database
{
    public class DBEZPOSParser : DB
    {
        private ISqlRepository parserSqlRepository;
        private string type;

        public DBEZPOSParser(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType) : base(id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType)
        {
            // The SQL repository is picked by parser type, and type keeps the runtime class name.
            parserSqlRepository = SqlRepositoryFactory.CreateSqlRepository(parserType);
            type = this.GetType().Name;
        }

        /// <summary>
        /// EZPOSParserAPITest's method.
        /// Send text overlay data to target database through custom transact SQL query and parameters.
        /// </summary>
        /// <param name="message">Recevied text overlay message.</param>
        /// <returns>True if everything is fine, 
        /// false otherwise.</returns>
        public bool SendTextOverlay(TextOverlayMessageExtended message)
        {
            // Because only the first 70 trimmed characters are compared, a longer receipt whose
            // tail changed overwrites the earlier row, and two receipts that share their first 70
            // characters at the same time, register and camera also end up as one row. If several
            // rows match, TOP 1 with no ORDER BY takes any one of them.
            return this
               .Execute(@"SELECT TOP 1  @ID = [IdTextInformation]
FROM [ezCamera].[dbo].[TextInformation] WITH(NOLOCK)
WHERE [IdTextDate] = @Videodatetime
    AND [IdPos] = @RegisterGUID
    AND [CameraID] = @CameraNumber
    AND [Command] = 't'
    AND LEFT( LTRIM( [Message] ), 70 ) = LEFT( LTRIM( @Receipt ), 70 );

IF @ID IS NULL
BEGIN
    INSERT INTO [ezCamera].[dbo].[TextInformation] 
        (
            [IdTextDate]
            , [IdPos]
            , [CameraId]
            , [Message]
            , [Command]
            )
    VALUES
        (
            @Videodatetime
            , @RegisterGUID
            , @CameraNumber
            , @Receipt
            , 't'
        )
END
ELSE
BEGIN
    UPDATE [ezCamera].[dbo].[TextInformation]
    SET [Message] = @Receipt
    WHERE [IdTextInformation] = @ID
END;", PARAMS.EZPOSPARSER.Params(message));
        }

        /// <summary>
        /// EZPOSParserAPITest's method.
        /// Send text overlay data to target database through custom transact SQL query and parameters.
        /// </summary>
        /// <param name="message">Recevied text overlay message.</param>
        /// <returns>True if everything is fine, 
        /// false otherwise.</returns>
        public bool SendLocalTextOverlay(TextOverlayMessageExtended message, string mode)
        {
            // Same batch as SendTextOverlay except that @Mode replaces 't' in both the lookup and
            // the insert, so rows written with different modes never match one another.
            return this
                .Execute(@"SELECT TOP 1  @ID = [IdTextInformation]
FROM [ezCamera].[dbo].[TextInformation] WITH(NOLOCK)
WHERE [IdTextDate] = @Videodatetime
    AND [IdPos] = @RegisterGUID
    AND [CameraID] = @CameraNumber
    AND [Command] = @Mode
    AND LEFT( LTRIM( [Message] ), 70 ) = LEFT( LTRIM( @Receipt ), 70 );

IF @ID IS NULL
BEGIN
    INSERT INTO [ezCamera].[dbo].[TextInformation] 
        (
            [IdTextDate]
            , [IdPos]
            , [CameraId]
            , [Message]
            , [Command]
            )
    VALUES
        (
            @Videodatetime
            , @RegisterGUID
            , @CameraNumber
            , @Receipt
            , @Mode
        )
END
ELSE
BEGIN
    UPDATE [ezCamera].[dbo].[TextInformation]
    SET [Message] = @Receipt
    WHERE [IdTextInformation] = @ID
END;
", PARAMS.EZPOSPARSER.LocalTOParams(message, mode));

        }
    }
}
