using System.Data.SqlClient;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Database.SQLRepository;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Writes receipt text overlays into the TextInformation table, using the SQL repository chosen
    /// for the parser type.
    /// </summary>
    public class DBVideo : DB
    {
        private ISqlRepository parserSqlRepository;
        private string type;

        public DBVideo(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType) : base(id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType)
        {
            // The repository is chosen once, from the parser type given at construction.
            parserSqlRepository = SqlRepositoryFactory.CreateSqlRepository(parserType);
            type = this.GetType().Name;
        }

        /// <summary>
        /// EZ360AccessParserAPI's method.
        /// Send text overlay data to target database through custom transact SQL query and parameters.
        /// </summary>
        /// <param name="message">Recevied text overlay message.</param>
        /// <returns>True if everything is fine, 
        /// false otherwise.</returns>
        public bool SendTextOverlay(TextOverlayMessageExtended message)
        {       
             // Upsert key: date, register, camera, command and the first 70 characters of the
             // message after leading spaces are trimmed. Two lines that match on all of these
             // update one row, so the later text replaces the earlier one.
             return this
                .Execute(@"MERGE INTO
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
           );", PARAMS.TEXTOVERLAY.Params(message));
        }

        /// <summary>
        /// EZ360AccessParserAPI's method.
        /// Send text overlay data to target database through custom transact SQL query and parameters.
        /// </summary>
        /// <param name="message">Recevied text overlay message.</param>
        /// <returns>True if everything is fine, 
        /// false otherwise.</returns>
        public bool SendLocalTextOverlay(TextOverlayMessageExtended message, string mode)
        {
            // Same MERGE as SendTextOverlay. Only the parameters differ: LocalTOParams takes the
            // caller's mode, which is matched against Command and stored in it.
            return this
                .Execute(@"MERGE INTO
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
           );", PARAMS.TEXTOVERLAY.LocalTOParams(message, mode));
        }
    }
}
