/*
 * Wraps Dapper calls to SQL Server for derived repository classes, opening a new SqlConnection
 * from ConnectionString for each call and disposing it before returning. The read and execute
 * helpers all follow one pattern: run the command once with CommandTimeout, and if SQL Server
 * reports a timeout, retry up to DatabaseConnectionTries times with a timeout that grows by
 * DelayAfterDatabaseError on each retry. When the retries run out, the first exception is
 * rethrown. AsTableValuedParameter turns a sequence into a DataTable so a list can be sent as a
 * table-valued parameter. The Log helpers prefix messages with ContextIdentity before passing them
 * to a ParserLogger built from the parser type and process ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Dapper;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Holds only settings between calls, with no open connection or transaction, so one instance
    /// can issue many independent commands; most helpers are protected and are called by subclasses
    /// that supply the SQL.
    /// </summary>
    public class DbContext
    {
        public long ProcessID { get; }

        public ParserType ParserType { get; }

        public bool ContinueAfterTimeout { get; set; }

        protected ParserLogger Logger { get; }

        protected string ConnectionString { get; }

        /// <summary>
        /// Base command timeout in seconds, handed to every Dapper call; retries add to this value
        /// rather than replace it.
        /// </summary>
        public int CommandTimeout { get; }

        protected int CommandTimeoutInterval { get; }

        protected string ContextIdentity { get; }

        /// <summary>
        /// Seconds added to the timeout per retry, multiplied by the retry number; no attempt
        /// sleeps before retrying, so this only lengthens how long each retry may run.
        /// </summary>
        protected int DelayAfterDatabaseError { get; }

        /// <summary>
        /// Upper bound on retries after the first timed-out attempt, so a value of 3 allows four
        /// attempts in all; zero or less means the first timeout is rethrown at once.
        /// </summary>
        protected int DatabaseConnectionTries { get; }

        protected IQueryExecutor queryExecutor;

        public DbContext(long processID, string connectionString, int commandTimeout, int commandTimeoutInterval, ParserType parserType, string contextIdentity, int databaseConnectionTries, int delayAfterDatabaseError)
        {
            ProcessID = processID;
            ParserType = parserType;
            // The logger is built from ParserType and ProcessID, so those two must be assigned
            // above this line; moved earlier, it would receive their default values.
            Logger = new ParserLogger(ParserType, ProcessID);
            ConnectionString = connectionString;
            CommandTimeout = commandTimeout;
            CommandTimeoutInterval = commandTimeoutInterval;
            ContextIdentity = contextIdentity;
            DatabaseConnectionTries = databaseConnectionTries;
            DelayAfterDatabaseError = delayAfterDatabaseError;
            queryExecutor = new QueryExecutor(databaseConnectionTries);
            Logger.Information($"Creating {ContextIdentity}.");
        }

        /// <summary>
        /// Runs a trivial query with the base timeout and no retry, so an unreachable server or bad
        /// connection string surfaces as an exception rather than a false result.
        /// </summary>
        public virtual bool CheckConnection()
        {
            using (var sqlConnection = new SqlConnection(ConnectionString))
                return sqlConnection.QuerySingle<bool>("SELECT 1", commandTimeout: CommandTimeout);
        }

        /// <summary>
        /// Expects exactly one row; Dapper's QuerySingle throws InvalidOperationException for zero
        /// or several rows, and since that is not a SqlException it is never retried.
        /// </summary>
        protected T ReadSingle<T>(string sqlQuery, object parameters = null)
        {
            // Starts at 1 so that even the first retry gets one DelayAfterDatabaseError added to
            // its timeout.
            var databaseReConnectionTries = 1;

            try
            {
                using (var sqlConnection = new SqlConnection(ConnectionString))
                    return sqlConnection.QuerySingle<T>(sqlQuery, parameters, commandTimeout: CommandTimeout);
            }
            catch (SqlException sqlException)
            {
                // Only timeouts are retried; any other SQL error, such as a constraint violation
                // or a login failure, falls through to the rethrow below unchanged.
                if (sqlException.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                {
                    while (databaseReConnectionTries <= DatabaseConnectionTries)
                    {
                        if (databaseReConnectionTries <= DatabaseConnectionTries)
                        {
                            Logger.Warning($"Connection timeout error. Retrying: {databaseReConnectionTries}");

                            try
                            {
                                // Each retry opens a fresh connection. With CommandTimeout 30,
                                // DelayAfterDatabaseError 10 and DatabaseConnectionTries 3, the
                                // retries run with 40, 50 and 60 second timeouts.
                                using (var sqlConnection = new SqlConnection(ConnectionString))
                                    return sqlConnection.QuerySingle<T>(sqlQuery, parameters,
                                        commandTimeout: CommandTimeout + DelayAfterDatabaseError * databaseReConnectionTries);
                            }
                            catch (SqlException s)
                            {
                                if (s.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                                {
                                    // Counting up before continue is what ends the loop once every
                                    // allowed retry has timed out.
                                    databaseReConnectionTries++;
                                    continue;
                                }

                                // A non-timeout error during a retry ends retrying at once and
                                // propagates to the caller.
                                throw s;
                            }
                        }

                        Logger.Error("Connection timeout error.");
                    }
                }

                // When all retries time out, the caller receives the exception from the first
                // attempt, not the one from the last retry.
                throw sqlException;
            }
        }

        /// <summary>
        /// Returns every mapped row as a list; an empty result set gives an empty list, not null.
        /// Retry and timeout behaviour match ReadSingle.
        /// </summary>
        protected ICollection<T> Read<T>(string sqlCommand, object parameters = null)
        {
            var databaseReConnectionTries = 1;

            try
            {
                // AsList runs while the connection is still open; Dapper's default buffered query
                // has already read all rows by then, so nothing is left to read after the using
                // block disposes the connection.
                using (var sqlConnection = new SqlConnection(ConnectionString))
                    return sqlConnection.Query<T>(sqlCommand, parameters, commandTimeout: CommandTimeout).AsList();
            }
            catch (SqlException sqlException)
            {
                if (sqlException.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                {
                    while (databaseReConnectionTries <= DatabaseConnectionTries)
                    {
                        if (databaseReConnectionTries <= DatabaseConnectionTries)
                        {
                            Logger.Warning($"Connection timeout error. Retrying: {databaseReConnectionTries}");

                            try
                            {
                                using (var sqlConnection = new SqlConnection(ConnectionString))
                                    return sqlConnection.Query<T>(sqlCommand, parameters,
                                        commandTimeout: CommandTimeout + DelayAfterDatabaseError * databaseReConnectionTries)
                                        .AsList();
                            }
                            catch (SqlException s)
                            {
                                if (s.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                                {
                                    databaseReConnectionTries++;
                                    continue;
                                }

                                throw s;
                            }
                        }

                        Logger.Error("Connection timeout error.");
                    }
                }

                throw sqlException;
            }
        }

        /// <summary>
        /// Returns the row count Dapper reports for the command. Callers must pass parameters
        /// explicitly, though null is allowed for commands without any.
        /// </summary>
        protected int Execute(string sqlCommand, object parameters)
        {
            var databaseReConnectionTries = 1;

            try
            {
                using (var sqlConnection = new SqlConnection(ConnectionString))
                    return sqlConnection.Execute(sqlCommand, parameters, commandTimeout: CommandTimeout);
            }
            catch (SqlException sqlException)
            {
                if (sqlException.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                {
                    while (databaseReConnectionTries <= DatabaseConnectionTries)
                    {
                        if (databaseReConnectionTries <= DatabaseConnectionTries)
                        {
                            Logger.Warning($"Connection timeout error. Retrying: {databaseReConnectionTries}");

                            try
                            {
                                using (var sqlConnection = new SqlConnection(ConnectionString))
                                    return sqlConnection.Execute(sqlCommand, parameters,
                                        commandTimeout: CommandTimeout + DelayAfterDatabaseError * databaseReConnectionTries);
                            }
                            catch (SqlException s)
                            {
                                if (s.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                                {
                                    databaseReConnectionTries++;
                                    continue;
                                }

                                throw s;
                            }
                        }

                        Logger.Error("Connection timeout error.");
                    }
                }

                throw sqlException;
            }
        }

        /// <summary>
        /// The awaits inside each using keep the connection open until the command finishes, and
        /// retries are awaited in the same method, so the caller sees one Task that completes after
        /// the final attempt.
        /// </summary>
        protected async Task<int> ExecuteAsync(string sqlCommand, object parameters)
        {
            var databaseReConnectionTries = 1;

            try
            {
                using (var sqlConnection = new SqlConnection(ConnectionString))
                    return await sqlConnection.ExecuteAsync(sqlCommand, parameters, commandTimeout: CommandTimeout);
            }
            catch (SqlException sqlException)
            {
                if (sqlException.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                {
                    while (databaseReConnectionTries <= DatabaseConnectionTries)
                    {
                        if (databaseReConnectionTries <= DatabaseConnectionTries)
                        {
                            Logger.Warning($"Connection timeout error. Retrying: {databaseReConnectionTries}");

                            try
                            {
                                using (var sqlConnection = new SqlConnection(ConnectionString))
                                    return await sqlConnection.ExecuteAsync(sqlCommand, parameters,
                                        commandTimeout: CommandTimeout + DelayAfterDatabaseError * databaseReConnectionTries);
                            }
                            catch (SqlException s)
                            {
                                if (s.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                                {
                                    databaseReConnectionTries++;
                                    continue;
                                }

                                throw s;
                            }
                        }

                        Logger.Error("Connection timeout error.");
                    }
                }

                throw sqlException;
            }
        }

        /// <summary>
        /// Maps each row to two objects joined by mapping; splitOn names the column at which Dapper
        /// starts filling the second object. The retry rules are the same as in the other helpers.
        /// </summary>
        protected ICollection<TResult> Read<TFirst, TSecond, TResult>(string sqlCommand, object parameters,
            string splitOn, Func<TFirst, TSecond, TResult> mapping)
        {
            var databaseReConnectionTries = 1;

            try
            {
                using (var sqlConnection = new SqlConnection(ConnectionString))
                    return sqlConnection.Query(sqlCommand, mapping, parameters, splitOn: splitOn, commandTimeout: CommandTimeout).AsList();
            }
            catch (SqlException sqlException)
            {
                if (sqlException.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                {
                    while (databaseReConnectionTries <= DatabaseConnectionTries)
                    {
                        if (databaseReConnectionTries <= DatabaseConnectionTries)
                        {
                            Logger.Warning($"Connection timeout error. Retrying: {databaseReConnectionTries}");

                            try
                            {
                                using (var sqlConnection = new SqlConnection(ConnectionString))
                                    return sqlConnection.Query(sqlCommand, mapping, parameters, splitOn: splitOn,
                                        commandTimeout: CommandTimeout + DelayAfterDatabaseError * databaseReConnectionTries).AsList();
                            }
                            catch (SqlException s)
                            {
                                if (s.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                                {
                                    databaseReConnectionTries++;
                                    continue;
                                }

                                throw s;
                            }
                        }

                        Logger.Error("Connection timeout error.");
                    }
                }

                throw sqlException;
            }
        }

        /// <summary>
        /// Three-way version of the multi-map read: splitOn lists the two boundary columns,
        /// comma-separated, in the order the objects appear in the SELECT.
        /// </summary>
        protected ICollection<TResult> Read<TFirst, TSecond, TThird, TResult>(string sqlCommand, object parameters,
            string splitOn, Func<TFirst, TSecond, TThird, TResult> mapping)
        {
            var databaseReConnectionTries = 1;
            try
            {
                using (var sqlConnection = new SqlConnection(ConnectionString))
                    return sqlConnection.Query(sqlCommand, mapping, parameters, splitOn: splitOn, commandTimeout: CommandTimeout).AsList();
            }
            catch (SqlException sqlException)
            {
                if (sqlException.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                {
                    while (databaseReConnectionTries <= DatabaseConnectionTries)
                    {
                        if (databaseReConnectionTries <= DatabaseConnectionTries)
                        {
                            Logger.Warning($"Connection timeout error. Retrying: {databaseReConnectionTries}");

                            try
                            {
                                using (var sqlConnection = new SqlConnection(ConnectionString))
                                    return sqlConnection.Query(sqlCommand, mapping, parameters, splitOn: splitOn,
                                        commandTimeout: CommandTimeout + DelayAfterDatabaseError * databaseReConnectionTries).AsList();
                            }
                            catch (SqlException s)
                            {
                                if (s.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                                {
                                    databaseReConnectionTries++;
                                    continue;
                                }

                                throw s;
                            }
                        }

                        Logger.Error("Connection timeout error.");
                    }
                }

                throw sqlException;
            }
        }

        /// <summary>
        /// Four-way multi-map read; splitOn needs three boundary columns, otherwise it works like
        /// the two- and three-way versions.
        /// </summary>
        protected ICollection<TResult> Read<TFirst, TSecond, TThird, TFourth, TResult>(string sqlCommand, object parameters,
            string splitOn, Func<TFirst, TSecond, TThird, TFourth, TResult> mapping)
        {
            var databaseReConnectionTries = 1;

            try
            {
                using (var sqlConnection = new SqlConnection(ConnectionString))
                    return sqlConnection.Query(sqlCommand, mapping, parameters, splitOn: splitOn, commandTimeout: CommandTimeout).AsList();
            }
            catch (SqlException sqlException)
            {
                if (sqlException.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                {
                    while (databaseReConnectionTries <= DatabaseConnectionTries)
                    {
                        if (databaseReConnectionTries <= DatabaseConnectionTries)
                        {
                            Logger.Warning($"Connection timeout error. Retrying: {databaseReConnectionTries}");

                            try
                            {
                                using (var sqlConnection = new SqlConnection(ConnectionString))
                                    return sqlConnection.Query(sqlCommand, mapping, parameters, splitOn: splitOn,
                                        commandTimeout: CommandTimeout + DelayAfterDatabaseError * databaseReConnectionTries).AsList();
                            }
                            catch (SqlException s)
                            {
                                if (s.Number == SQLEXCEPTION.TIMEOUT_EXPIRED)
                                {
                                    databaseReConnectionTries++;
                                    continue;
                                }

                                throw s;
                            }
                        }

                        Logger.Error("Connection timeout error.");
                    }
                }

                throw sqlException;
            }
        }

        /// <summary>
        /// Builds a DataTable from inputArray for use as a table-valued parameter. Scalars become a
        /// single column, while other types get one column per property. An empty sequence yields a
        /// table with columns but no rows.
        /// </summary>
        protected SqlMapper.ICustomQueryParameter AsTableValuedParameter<T>(IEnumerable<T> inputArray,
            string dataTypeName)
        {
            var dataTable = new DataTable();

            var typeOfT = typeof(T);
            var underlyingType = Nullable.GetUnderlyingType(typeOfT);

            // Matching on the type name "String" picks up System.String; decimal, DateTime and
            // Guid are listed because IsPrimitive is false for them.
            var isPrimitiveOrString = typeOfT.IsPrimitive || typeOfT.Name == "String" ||
                                      typeOfT == typeof(decimal) || typeOfT == typeof(DateTime) ||
                                      typeOfT == typeof(Guid);
            // Any Nullable<T>, such as int?, is sent as a single-column table like the scalars
            // above.
            var isNullable = underlyingType != null;

            if (isPrimitiveOrString || isNullable)
            {
                // The single column is left unnamed, so table-valued parameters built from scalars
                // depend on column position, not name.
                dataTable.Columns.Add();

                foreach (var valueItem in inputArray)
                {
                    Object obj = valueItem;
                    // A null item becomes DBNull.Value, so a list such as {1, null} yields two
                    // rows, the second holding a database NULL.
                    dataTable.Rows.Add(obj ?? DBNull.Value);
                }
            }
            else
            {
                // For complex types, the columns follow TypeDescriptor's property order, and the
                // SQL table type must declare its columns in the same order.
                var properties = TypeDescriptor.GetProperties(typeOfT);

                // The Nullable<T> wrapper is removed because DataColumn does not accept nullable
                // types; an int? property becomes an int column that can still hold DBNull.
                foreach (PropertyDescriptor property in properties)
                    dataTable.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ??
                                                         property.PropertyType);

                foreach (var valueItem in inputArray)
                {
                    var row = dataTable.NewRow();

                    foreach (PropertyDescriptor prop in properties)
                    {
                        // Null property values are stored as DBNull.Value, which is how a DataRow
                        // represents a missing value.
                        var value = prop.GetValue(valueItem) ?? DBNull.Value;
                        row[prop.Name] = value;
                    }

                    dataTable.Rows.Add(row);
                }
            }

            // dataTypeName must name a user-defined table type in the database whose columns line
            // up with the ones built above.
            return dataTable.AsTableValuedParameter(dataTypeName);
            
        }

        /// <summary>
        /// This and the other Log helpers prefix each message with ContextIdentity, so output from
        /// several contexts in one process can be told apart.
        /// </summary>
        protected void LogInformation(string information)
        {
            Logger.Information($"{ContextIdentity}: {information}", ParserType, ProcessID);
        }

        protected void LogTrace(string information)
        {
            Logger.Trace($"{ContextIdentity}: {information}", ParserType, ProcessID);
        }

        protected void LogError(string information)
        {
            Logger.Error($"{ContextIdentity}: {information}", ParserType, ProcessID);
        }

        /// <summary>
        /// This overload passes the exception to the logger in place of the parser type and process
        /// ID that the other helpers pass explicitly.
        /// </summary>
        protected void LogError(string information, Exception e)
        {
            Logger.Error($"{ContextIdentity}: {information}", e);
        }
    }
}
