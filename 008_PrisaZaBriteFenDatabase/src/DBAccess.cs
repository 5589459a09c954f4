/*
 * Database layer that adds no members of its own: the constructor hands the ID, process ID,
 * connection string, error delay, timeout settings and parser type straight to DB.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Data.SqlClient;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// EZ360AccessParserAPI's database layer.
    /// </summary>
    public class DBAccess : DB
    {
        public DBAccess(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType) : base(id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType)
        {
        }
    }
}
