/*
 * Thin database layer for the archive connection: it defines no queries and only passes its
 * identifier, process ID, connection string, timeouts, error delay and parser type to DB.
 */
using System;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// All GET and SET functions from Archive database.
    /// </summary>
    public class DBArchive : DB
    {
        public DBArchive(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType) : base(id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType)
        {
        }
    }
}
