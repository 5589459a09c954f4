/*
 * Base class for SQL Server data access in which every helper wraps one statement in the same
 * retry loop. Each attempt builds a fresh SqlConnection and SqlCommand, and after a retryable
 * failure the helper raises the command timeout by CommandTimeoutInterval, pauses DelayAfterError
 * milliseconds and logs through OnWarning, OnError or OnFatal. WriteError retries on any
 * exception; the other looping helpers retry only the SqlException numbers that
 * CanContinueOnException accepts, and any other failure ends the call at once. Execute,
 * ExecuteAsync and both Write overloads run inside a transaction and report success as a bool,
 * while Read, ReadCollection and UpdateCollection rethrow once a round of ten attempts is used up.
 * ReadList builds on ReadCollection, and GetObjects builds on ReadList with per-type queries that
 * take their keys from a @Keys table parameter and resolve references through Repository lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Taxes;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Keeps no connection between calls: each helper opens and disposes its own connection on
    /// every attempt, so the base class holds only the constructor's settings, the logger and
    /// ContinueAfterTimeout.
    /// </summary>
    public abstract class DB : IDisposable
    {
        /// <summary>
        /// Shared by every helper and by OnWarning, OnError and OnFatal; built once in the
        /// constructor for this ParserType and ProcessID.
        /// </summary>
        protected readonly ILogging logger;

        /// <summary>
        /// Attempt count that ends a retry round. On the tenth retryable failure the readers
        /// rethrow and WriteError gives up. Execute, ExecuteAsync and Write instead reset their
        /// counter and timeout and begin a new round.
        /// </summary>
        protected int MaxNumberOfLoops => 10;
        /// <summary>
        /// Copied into each loop's flag after a retryable failure. Setting it to false makes every
        /// helper stop after the first such failure. The helper then returns whatever it had
        /// reached at that point without throwing: false, default(T) or a partly filled collection.
        /// </summary>
        public bool ContinueAfterTimeout { get; set; } = true;
        /// <summary>
        /// commandTimeout is the first attempt's SqlCommand timeout in seconds, and
        /// commandTimeoutInterval is added to it after each retryable failure. delayAfterError is
        /// the Thread.Sleep pause in milliseconds between attempts.
        /// </summary>
        public DB(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType)
        {
            ID = id;
            ProcessID = processID;
            ParserType = parserType;
            // Must come after the ParserType and ProcessID assignments, because the logger is
            // built from those properties and would otherwise get their default values.
            logger = new PrisaZa.BriteFen.Objects.Logging.ParserLogger(ParserType, ProcessID);
            ConnectionString = connectionString;
            DelayAfterError = delayAfterError;
            CommandTimeout = commandTimeout;
            CommandTimeoutInterval = commandTimeoutInterval;
            // Uses the runtime type name, so the log names the concrete subclass being created.
            logger.Information(string.Format("Creating {0}.", this.GetType().Name));
        }
        public DBID ID { get; }
        protected long ProcessID { get; }
        protected ParserType ParserType { get; }
        /// <summary>
        /// Default target of every helper; only Execute and Write&lt;T&gt; accept a different
        /// connection string per call.
        /// </summary>
        protected string ConnectionString { get; }
        /// <summary>
        /// Timeout in seconds for the first attempt of each round; the write helpers return to it
        /// after ten failures.
        /// </summary>
        protected int CommandTimeout { get; }
        protected int CommandTimeoutInterval { get; }
        protected int DelayAfterError { get; }
        /// <summary>
        /// Standard dispose pattern: the work goes through the virtual overload, then the finalizer
        /// is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Does nothing in the base class, since connections, commands, readers and transactions
        /// are disposed inside each helper; subclasses override it to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
        /// <summary>
        /// Runs a statement with no transaction and retries on any exception, not only the
        /// retryable SQL numbers. It stops after MaxNumberOfLoops attempts and does not rethrow;
        /// after the tenth failure it only logs that the error could not be written. Failures go
        /// through OnError, so each one is logged at Error level, not Warning.
        /// </summary>
        protected void WriteError(string sqlCommand, SqlParameter[] parameters)
        {
            var attempt = 0;
            // With CommandTimeout 30 and CommandTimeoutInterval 10, the ten attempts run with
            // timeouts of 30, 40, … 120 seconds, and the tenth failure ends the loop.
            var timeout = CommandTimeout;
            var loop = true;
            while (loop)
            {
                // A new connection and command on every pass keeps a broken connection from being
                // reused and applies the raised timeout.
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (parameters != null) { ; command.Parameters.AddRange(parameters); }
                    try
                    {
                        connection.Open();
                        command.ExecuteNonQuery();
                        loop = false;
                    }
                    catch (Exception e)
                    {
                        // A SqlParameter can belong to only one SqlParameterCollection at a time.
                        // Clearing the failed command's collection frees the same array to be
                        // added to the next attempt's command.
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        // Set before the attempt check so the tenth failure can still force the
                        // loop off regardless of this flag.
                        loop = ContinueAfterTimeout;
                        OnError(attempt, command, e);
                        // The pause comes before the attempt check, so it is taken even after the
                        // last failure.
                        Thread.Sleep(DelayAfterError);
                        if (attempt < MaxNumberOfLoops) { timeout += CommandTimeoutInterval; }
                        else { loop = false; logger.Error("Can't write previous error.", null); }
                    }
                }
            }
        }
        /// <summary>
        /// Same as the next overload with the affected-row count discarded.
        /// </summary>
        protected bool Execute(string sqlCommand, SqlParameter[] parameters = null, string connectionString = null)
        {
            return Execute(sqlCommand, parameters, out _, connectionString);
        }
        /// <summary>
        /// Runs a non-query statement in a transaction and returns true only after Commit succeeds.
        /// affected receives the row count. Non-retryable failures return false after one attempt,
        /// while retryable ones loop as described on MaxNumberOfLoops.
        /// </summary>
        protected bool Execute(string sqlCommand, SqlParameter[] parameters, out int affected, string connectionString = null)
        {
            var result = false;
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            // Lets a caller aim one statement at another database without a separate subclass.
            if (connectionString == null) connectionString = ConnectionString;
            affected = 0;
            while (loop)
            {
                using (var connection = new SqlConnection(connectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (parameters != null) { command.Parameters.AddRange(parameters); }
                    SqlTransaction transaction = null;
                    try
                    {
                        connection.Open();
                        // The transaction makes a multi-statement command roll back as a unit when
                        // any part of it fails.
                        transaction = connection.BeginTransaction();
                        command.Transaction = transaction;
                        affected = command.ExecuteNonQuery();
                        // ExecuteNonQuery reports -1 when no row count is available, for example
                        // under SET NOCOUNT ON or for statements other than INSERT, UPDATE and
                        // DELETE; it is mapped to 0 so callers always see a non-negative count.
                        if(affected == -1)
                        {
                            affected = 0;
                        }
                        transaction.Commit();
                        loop = false;
                        result = true;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        loop = ContinueAfterTimeout;
                        // Rollback can itself fail on a broken connection. That error is logged
                        // and swallowed so the retry bookkeeping still runs.
                        try { transaction?.Rollback(); }
                        catch (Exception r) { logger.Error(string.Format("--->: {0}.", r.GetFullExceptionMessage()), r); }
                        if (attempt < MaxNumberOfLoops)
                        {
                            // Logged before the timeout rises, so the entry shows the timeout of
                            // the attempt that failed.
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            // With ContinueAfterTimeout true, resetting the counter and timeout
                            // makes the statement retry in unbroken rounds of ten, each round
                            // ending in one fatal entry. Example: 30 s plus 10 s per failure gives
                            // 30 … 120 s, then 30 s again.
                            OnFatal(attempt, command, e);
                            attempt = 0;
                            timeout = CommandTimeout;
                        }
                        Thread.Sleep(DelayAfterError);

                    }
                    catch (Exception e)
                    {
                        attempt++;
                        try { transaction?.Rollback(); }
                        catch (Exception r) { OnFatal(attempt, r); }
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        loop = false;
                        result = false;
                    }
                    finally
                    {
                        // Disposed on every pass; it is still null when Open or BeginTransaction
                        // failed, hence the null-conditional call.
                        transaction?.Dispose();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Same transaction, retry and result rules as Execute. The connection open and the
        /// execution are awaited, it always uses the instance connection string, and it reports no
        /// row count.
        /// </summary>
        protected async Task<bool> ExecuteAsync(string sqlCommand, SqlParameter[] parameters)
        {
            var result = false;
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            while (loop)
            {
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }
                    SqlTransaction transaction = null;
                    try
                    {
                        await connection.OpenAsync();
                        transaction = connection.BeginTransaction();
                        command.Transaction = transaction;
                        await command.ExecuteNonQueryAsync();
                        transaction.Commit();
                        loop = false;
                        result = true;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        loop = ContinueAfterTimeout;
                        try { transaction?.Rollback(); }
                        catch (Exception r) { logger.Error(string.Format("--->: {0}.", r.GetFullExceptionMessage()), r); }
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            OnFatal(attempt, command, e);
                            attempt = 0;
                            timeout = CommandTimeout;
                        }
                        Thread.Sleep(DelayAfterError);

                    }
                    catch (Exception e)
                    {
                        attempt++;
                        try { transaction?.Rollback(); }
                        catch (Exception r) { OnFatal(attempt, r); }
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        loop = false;
                        result = false;
                    }
                    finally
                    {
                        transaction?.Dispose();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the first column of the first row through ExecuteScalar, without a transaction.
        /// returnValue is null when the query returns no rows and DBNull.Value when that cell is
        /// SQL NULL, so true means only that the query ran. A non-retryable failure returns false
        /// with returnValue null.
        /// </summary>
        protected bool ReadOneValue(string sqlCommand, SqlParameter[] parameters, out object returnValue)
        {
            var result = false;
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            returnValue = null;
            while (loop)
            {
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (parameters != null) { command.Parameters.AddRange(parameters); }
                    try
                    {
                        connection.Open();
                        // ExecuteScalar ignores every column and row after the first.
                        returnValue = command.ExecuteScalar();
                        loop = false;
                        result = true;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        loop = ContinueAfterTimeout;
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            OnFatal(attempt, command, e);
                            attempt = 0;
                            timeout = CommandTimeout;
                        }
                        Thread.Sleep(DelayAfterError);
                    }
                    catch (Exception e)
                    {
                        attempt++;
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        loop = false;
                        result = false;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Every row passes through factory but only the last result is kept: with three rows,
        /// factory runs three times and the third object is returned. default(T) comes back both
        /// when no rows match and after a non-retryable failure, so callers cannot tell the two
        /// apart. Retryable failures loop in rounds of ten like Execute.
        /// </summary>
        protected T ReadOneRow<T>(Func<IDataRecord, T> factory, string sqlCommand, SqlParameter[] parameters = null)
        {
            T returnValue = default(T);
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            while (loop)
            {
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (parameters != null) { command.Parameters.AddRange(parameters); }
                    SqlDataReader reader = null;
                    try
                    {
                        connection.Open();
                        reader = command.ExecuteReader();
                        while (reader.Read()) { returnValue = factory(reader); }
                        loop = false;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        loop = ContinueAfterTimeout;
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            OnFatal(attempt, command, e);
                            attempt = 0;
                            timeout = CommandTimeout;
                        }
                        Thread.Sleep(DelayAfterError);
                    }
                    catch (Exception e)
                    {
                        attempt++;
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        loop = false;
                    }
                    finally
                    {
                        // The reader is null when Open or ExecuteReader failed; otherwise it is
                        // closed before the next attempt or the return.
                        if (reader != null)
                            reader.Close();
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Single attempt with a fixed 30-second timeout, no transaction and no logging; any
        /// exception reaches the caller unchanged, so the method either returns true or throws.
        /// parameters goes straight to AddRange, so it must not be null.
        /// </summary>
        public static bool Execute(string connectionString, string sqlCommand, SqlParameter[] parameters, out object returnValue)
        {
            var result = false;
            var timeout = 30;
            returnValue = null;
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
            {
                command.Parameters.AddRange(parameters);
                try
                {
                    connection.Open();
                    command.ExecuteNonQuery();
                    // Output parameter values are filled in once the command has finished. Only
                    // ParameterDirection.Output is matched, so InputOutput and ReturnValue
                    // parameters are ignored, and returnValue stays null when none exists.
                    returnValue = parameters.FirstOrDefault(x => x.Direction == ParameterDirection.Output)?.Value;
                    result = true;
                }
                catch (Exception) { throw; }
            }
            return result;
        }
        /// <summary>
        /// Builds one object from the first row only, passing list to factory for lookups;
        /// default(T) when the query returns nothing. Unlike the write helpers, it rethrows after
        /// the tenth retryable failure and on any other exception.
        /// </summary>
        protected T Read<T, K>(Func<IDataRecord, ConcurrentSortedList<long, K>, T> factory, string sqlCommand, SqlParameter[] parameters, ConcurrentSortedList<long, K> list)
        {
            T returnValue = default(T);
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            while (loop)
            {
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (!parameters.IsNullOrEmpty()) { command.Parameters.AddRange(parameters); }
                    SqlDataReader reader = null;
                    try
                    {
                        connection.Open();
                        reader = command.ExecuteReader();
                        // Uses if rather than while, so rows after the first are never read.
                        if (reader.Read()) { returnValue = factory(reader, list); }
                        loop = false;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        loop = ContinueAfterTimeout;
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            OnFatal(attempt, command, e);
                            // throw rethrows the original SqlException with its stack trace; the
                            // finally block still closes the reader.
                            throw;
                        }
                        Thread.Sleep(DelayAfterError);
                    }
                    catch (Exception e)
                    {
                        attempt++;
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        throw;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Same as the next overload with no parameters.
        /// </summary>
        protected IEnumerable<T> ReadCollection<T>(Func<IDataRecord, T> factory, string sqlCommand) where T : DBObject {
            return ReadCollection(factory, sqlCommand, null);
        }
        /// <summary>
        /// Collects every non-null factory result in reader order. It rethrows after the tenth
        /// retryable failure or at once on any other exception, so a normal return always comes
        /// from a completed read.
        /// </summary>
        protected IEnumerable<T> ReadCollection<T>(Func<IDataRecord, T> factory, string sqlCommand, SqlParameter[] parameters) where T : DBObject
        {
            var collection = new Collection<T>();
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            while (loop)
            {
                // Cleared at the start of each attempt so rows from a failed pass are not doubled.
                // Example: attempt 1 reads 40 rows and times out, then attempt 2 starts empty and
                // returns only its own rows.
                if (collection.Any()) { collection.Clear(); }
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (!parameters.IsNullOrEmpty()) { command.Parameters.AddRange(parameters); }
                    SqlDataReader reader = null;
                    try
                    {
                        connection.Open();
                        reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            var item = factory(reader);
                            // A null from factory drops the row, letting the factory filter rows
                            // out.
                            if (item != null) { collection.Add(item); }
                        }
                        loop = false;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        loop = ContinueAfterTimeout;
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            OnFatal(attempt, command, e);
                            // The caller sees the SqlException of the tenth attempt.
                            throw;
                        }
                        Thread.Sleep(DelayAfterError);
                    }
                    catch (Exception e)
                    {
                        attempt++;
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        // A non-retryable failure is logged as fatal with the full exception text,
                        // then rethrown after one attempt.
                        throw;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }
                }
            }
            return collection;
        }
        /// <summary>
        /// Same loop as the previous overload, but factory also receives list on every row so it
        /// can resolve references from rows already loaded.
        /// </summary>
        protected IEnumerable<T> ReadCollection<T, K>(Func<IDataRecord, IEnumerable<K>, T> factory, string sqlCommand, IEnumerable<K> list, SqlParameter[] parameters) where T : DBObject
        {
            var collection = new Collection<T>();
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            while (loop)
            {
                if (collection.Any()) { collection.Clear(); }
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (!parameters.IsNullOrEmpty()) { command.Parameters.AddRange(parameters); }
                    SqlDataReader reader = null;
                    try
                    {
                        connection.Open();
                        reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            var item = factory(reader, list);
                            if (item != null) { collection.Add(item); }
                        }
                        loop = false;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        loop = ContinueAfterTimeout;
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            OnFatal(attempt, command, e);
                            throw;
                        }
                        Thread.Sleep(DelayAfterError);
                    }
                    catch (Exception e)
                    {
                        attempt++;
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        throw;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }
                }
            }
            return collection;
        }
        /// <summary>
        /// Same loop again, with list as a ConcurrentSortedList keyed by long; the ReadList
        /// overloads reach the same effect through a closure instead.
        /// </summary>
        protected IEnumerable<T> ReadCollection<T, K>(Func<IDataRecord, ConcurrentSortedList<long, K>, T> factory, string sqlCommand, ConcurrentSortedList<long, K> list, SqlParameter[] parameters) where T : DBObject
        {
            var collection = new Collection<T>();
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            while (loop)
            {
                if (collection.Any()) { collection.Clear(); }
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (!parameters.IsNullOrEmpty()) { command.Parameters.AddRange(parameters); }
                    SqlDataReader reader = null;
                    try
                    {
                        connection.Open();
                        reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            var item = factory(reader, list);
                            if (item != null) { collection.Add(item); }
                        }
                        loop = false;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        loop = ContinueAfterTimeout;
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            OnFatal(attempt, command, e);
                            throw;
                        }
                        Thread.Sleep(DelayAfterError);
                    }
                    catch (Exception e)
                    {
                        attempt++;
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        throw;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }
                }
            }
            return collection;
        }
        /// <summary>
        /// Feeds each row, together with list, to action, with no transaction and no collection of
        /// its own. list is not reset between attempts, so rows handled before a retryable failure
        /// reach action again on the next attempt, and action must tolerate repeats. Returns true
        /// on success, false when ContinueAfterTimeout stops the loop, and throws otherwise.
        /// </summary>
        protected bool UpdateCollection<T>(Action<IDataRecord, IEnumerable<T>> action, string sqlCommand, IEnumerable<T> list, SqlParameter[] parameters)
        {
            var result = false;
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            while (loop)
            {
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { Connection = connection, CommandType = CommandType.Text, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (!parameters.IsNullOrEmpty()) { command.Parameters.AddRange(parameters); }
                    SqlDataReader reader = null;
                    try
                    {
                        connection.Open();
                        reader = command.ExecuteReader();
                        while (reader.Read()) { action(reader, list); }
                        loop = false;
                        result = true;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        loop = ContinueAfterTimeout;
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            OnFatal(attempt, command, e);
                            throw;
                        }
                        Thread.Sleep(DelayAfterError);
                    }
                    catch (Exception e)
                    {
                        attempt++;
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        throw;
                    }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Parameterless form; passing null makes ReadCollection skip AddRange.
        /// </summary>
        protected ConcurrentSortedList<long, T> ReadList<T>(Func<IDataRecord, T> factory, string sqlCommand) where T : DBObject
        {
            return ReadList(factory, sqlCommand, null);
        }
        /// <summary>
        /// Forwards with null parameters.
        /// </summary>
        protected ConcurrentSortedList<long, T> ReadList<T, K>(Func<IDataRecord, ConcurrentSortedList<long, K>, T> factory, string sqlCommand, ConcurrentSortedList<long, K> list) where T : DBObject
        {
            return ReadList(factory, sqlCommand, list, null);
        }
        /// <summary>
        /// Forwards with null parameters.
        /// </summary>
        protected ConcurrentSortedList<long, T> ReadList<T, T1, T2>(Func<IDataRecord, ConcurrentSortedList<long, T1>, ConcurrentSortedList<long, T2>, T> factory, string sqlCommand, ConcurrentSortedList<long, T1> list1, ConcurrentSortedList<long, T2> list2) where T : DBObject
        {
            return ReadList(factory, sqlCommand, list1, list2, null);
        }
        /// <summary>
        /// ReadCollection's rows keyed by their ID.
        /// </summary>
        protected ConcurrentSortedList<long, T> ReadList<T>(Func<IDataRecord, T> factory, string sqlCommand, SqlParameter[] parameters) where T : DBObject
        {
            // Retrying, dropping null rows and rethrowing all happen in ReadCollection; a failure
            // throws from here before any list is built.
            return ReadCollection(factory, sqlCommand, parameters).AsConcurrentSortedList();
        }
        protected ConcurrentSortedList<long, T> ReadList<T, K>(Func<IDataRecord, ConcurrentSortedList<long, K>, T> factory, string sqlCommand, ConcurrentSortedList<long, K> list, SqlParameter[] parameters) where T : DBObject
        {
            // Closes over list so the same lookup instance is handed to factory for every row,
            // turning the two-argument factory into the one-argument form ReadCollection expects.
            return ReadList<T>(r => factory(r, list), sqlCommand, parameters);
        }
        protected ConcurrentSortedList<long, T> ReadList<T, T1, T2>(Func<IDataRecord, ConcurrentSortedList<long, T1>, ConcurrentSortedList<long, T2>, T> factory, string sqlCommand, ConcurrentSortedList<long, T1> list1, ConcurrentSortedList<long, T2> list2, SqlParameter[] parameters) where T : DBObject
        {
            // Same closure approach with two lookup lists passed in order.
            return ReadList<T>(r => factory(r, list1, list2), sqlCommand, parameters);
        }
        protected ConcurrentSortedList<long, T> ReadList<T, T1, T2, T3>(Func<IDataRecord, ConcurrentSortedList<long, T1>, ConcurrentSortedList<long, T2>, ConcurrentSortedList<long, T3>, T> factory, string sqlCommand, ConcurrentSortedList<long, T1> list1, ConcurrentSortedList<long, T2> list2, ConcurrentSortedList<long, T3> list3, SqlParameter[] parameters) where T : DBObject
        {
            // Same closure approach with three lookup lists; GetObjects uses it for Discount and
            // Product.
            return ReadList<T>(r => factory(r, list1, list2, list3), sqlCommand, parameters);
        }
        /// <summary>
        /// Transactional write with the same retry and result rules as Execute, but no row count
        /// and no connection-string override. Parameters are added only when the array is non-null
        /// and non-empty.
        /// </summary>
        protected bool Write( string sqlCommand, SqlParameter[] parameters)
        {
            var result = false;
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            while (loop)
            {
                using (var connection = new SqlConnection(ConnectionString))
                using (var command = new SqlCommand { CommandType = CommandType.Text, Connection = connection, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (parameters != null && parameters.Any()) { command.Parameters.AddRange(parameters); }
                    SqlTransaction transaction = null;
                    try
                    {
                        connection.Open();
                        transaction = connection.BeginTransaction();
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                        transaction.Commit();
                        loop = false;
                        result = true;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        try { transaction?.Rollback(); }
                        catch (Exception r) { logger.Error(string.Format("--->: {0}.", r.GetFullExceptionMessage()), r); }
                        loop = ContinueAfterTimeout;
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            OnFatal(attempt, command, e);
                            attempt = 0;
                            timeout = CommandTimeout;
                        }
                        Thread.Sleep(DelayAfterError);
                    }
                    catch (Exception e)
                    {
                        attempt++;
                        try { transaction?.Rollback(); }
                        catch (Exception r) { OnFatal(attempt, r); }
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        loop = false;
                        result = false;
                    }
                    finally
                    {
                        transaction?.Dispose();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Runs a statement inside a transaction and passes every returned row, together with list,
        /// to action before committing. As with UpdateCollection, list carries over between
        /// attempts, so action may see the same row again after a retry. Returns true only after
        /// Commit; connectionString overrides the instance value.
        /// </summary>
        protected bool Write<T>(Action<IDataRecord, IEnumerable<T>> action, string sqlCommand, SqlParameter[] parameters, IEnumerable<T> list, string connectionString = null)
        {
            var result = false;
            var attempt = 0;
            var timeout = CommandTimeout;
            var loop = true;
            if (connectionString == null) connectionString = ConnectionString;
            while (loop)
            {
                using (var connection = new SqlConnection(connectionString))
                using (var command = new SqlCommand { CommandType = CommandType.Text, Connection = connection, CommandText = sqlCommand, CommandTimeout = timeout })
                {
                    if (parameters != null && parameters.Any()) { command.Parameters.AddRange(parameters); }
                    SqlDataReader reader = null;
                    SqlTransaction transaction = null;
                    try
                    {
                        connection.Open();
                        transaction = connection.BeginTransaction();
                        command.Transaction = transaction;
                        reader = command.ExecuteReader();
                        while (reader.Read()) { action(reader, list); }
                        // The connection cannot run Commit while a data reader is still open on
                        // it, so the reader is closed first.
                        reader.Close();
                        transaction.Commit();
                        loop = false;
                        result = true;
                    }
                    catch (SqlException e) when (CanContinueOnException(e.Number))
                    {
                        if (command.Parameters.Count > 0)
                        {
                            command.Parameters.Clear();
                        }
                        attempt++;
                        try
                        {
                            // Closed before Rollback for the same reason it is closed before
                            // Commit.
                            reader?.Close();
                            transaction?.Rollback();
                        }
                        catch (Exception r) { logger.Error(string.Format("--->: {0}.", r.GetFullExceptionMessage()), null); }

                        loop = ContinueAfterTimeout;
                        if (attempt < MaxNumberOfLoops)
                        {
                            OnWarning(attempt, command, e);
                            timeout += CommandTimeoutInterval;
                        }
                        else
                        {
                            // The counter and timeout restart as in Execute, so the write retries
                            // in rounds of ten while ContinueAfterTimeout is true.
                            OnFatal(attempt, command, e);
                            attempt = 0;
                            timeout = CommandTimeout;
                        }
                        Thread.Sleep(DelayAfterError);
                    }
                    catch (Exception e)
                    {
                        attempt++;
                        try { reader?.Close(); transaction?.Rollback(); }
                        catch (Exception r) { OnFatal(attempt, r); }
                        OnFatal(attempt, command, e);
                        logger.Error(string.Format("--->: {0}.", e.GetFullExceptionMessage()), null);
                        loop = false;
                        result = false;
                    }
                    finally
                    {
                        // Closing a reader that is already closed has no effect, so this repeat
                        // close on the success path is harmless.
                        if (reader != null)
                            reader.Close();

                        transaction?.Dispose();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Looks up one key with BY_IDS. Returns null when the key is missing or the type's query
        /// filters it out, for example an inactive or manager employee.
        /// </summary>
        public T GetObject<T>(Repository repository, long key) where T : DBObject
        {
            return GetObjects<T>(repository, new[] { key }, DBOption.BY_IDS).Values.FirstOrDefault();
        }
        /// <summary>
        /// Forwards option to GetObjects with a one-element key array.
        /// </summary>
        public T GetObject<T>(Repository repository, long key, DBOption option) where T : DBObject
        {
            return GetObjects<T>(repository, new[] { key }, option).Values.FirstOrDefault();
        }
        /// <summary>
        /// Forwards with DBOption.BY_IDS.
        /// </summary>
        public ConcurrentSortedList<long, T> GetObjects<T>(Repository repository, IEnumerable<long> keys) where T : DBObject {
            return GetObjects<T>(repository, keys, DBOption.BY_IDS);
        }

        public ConcurrentSortedList<long, T> GetObjects<T>(Repository repository, IEnumerable<long> keys, DBOption option) where T : DBObject
        {
            // Typed as object because each case builds a list with a different element type; it is
            // converted back at the end.
            object result = null;
            new Switch(typeof(T))
                  .Case<Discount>(x => {
                      // Null flags are read as 0. Lookup lists are passed in the order of the
                      // factory's type arguments: discount categories, register models, then
                      // brands.
                      result = ReadList<Discount, DiscountCategory, RegisterModel, Brand>(
                             FACTORY.Create<Discount, DiscountCategory, RegisterModel, Brand>,
                             @"SELECT
	[DiscountID]
	, [CategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [Name]
	, [DisplayAs]
	, ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
	[Discount].[Discounts] WITH(nolock)
WHERE
	[DiscountID] IN
	(
		SELECT [ID] FROM @Keys
	)
ORDER BY
    [DiscountID] ASC;",
                             repository.DiscountCategories,
                             repository.RegisterModels,
                             repository.Brands,
                             PARAMS.Prepare<long>(ProcessID, keys));
                  })
                  .Case<Employee>(x => {
                      // Only employees with Status 'Y' and IsManager 0 are returned; each
                      // LocationID is resolved against repository.Locations.
                      result = ReadList(
                          FACTORY.Create<Employee, Location>,
                          @"SELECT
    [EmployeeID] AS [ID]
    , [LocationID]
	, [Number]
	, [Name]
	, [DisplayAs]
FROM
	[Employee].[Employees] WITH(nolock)
WHERE
	[Status] = 'Y'
	AND
    [IsManager] = 0
    AND
	[EmployeeID] IN
	(
		SELECT [ID] FROM @Keys
	);",
                          repository.Locations,
                          PARAMS.Prepare<long>(ProcessID, keys));
                  })
                  .Case<Location>(x => {
                      // A location qualifies when its Status is not 'N' and it has at least one
                      // controller whose Status is not 'N' and whose ModelID is outside the listed
                      // values. UTC comes from the joined timezone when one is found, otherwise
                      // from the location. Example: with NULL CountryCode and no timezone match,
                      // CountryCode is 'US', UTC is the location's own value and TimezoneName is
                      // NULL.
                      result = ReadList<Location, Brand>(
                          FACTORY.Create<Location, Brand>,
                          @"SELECT
    [LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , [BrandID]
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
			[ModelID] NOT IN (0, 10, 100)
			AND
			[LocationID] IN ( SELECT [ID] FROM @Keys )
	)
ORDER BY
    [LocationID] ASC;",
                          repository.Brands,
                          PARAMS.Prepare<long>(ProcessID, keys));
                  })                  
                  .Case<Product>(x => {
                      // No status filter, so any existing product ID is returned; null IsMealSet
                      // and IsModifier are read as 0, and the commented-out columns are not
                      // selected.
                      result = ReadList<Product, ProductSubCategory, RegisterModel, Brand>(
                             FACTORY.Create<Product, ProductSubCategory, RegisterModel, Brand>,
                             @"SELECT
	[ProductID] AS [ID]
	, [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [PLU]
	, [Name]
	, [DisplayAs]
	--, ISNULL( [IsUnit], 0 ) AS [IsUnit]
	--, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsModifier]
FROM
	[Product].[Products] WITH(nolock)
WHERE
	[ProductID] IN
	(
        SELECT [ID] FROM @Keys
	);",
                             repository.ProductSubcategories,
                             repository.RegisterModels,
                             repository.Brands,
                             PARAMS.Prepare<long>(ProcessID, keys));
                  })
                  .Case<Payment>(x => {
                      // PaymentCategoryID is aliased to CategoryID, the column name the payment
                      // factory reads, and each category is resolved from
                      // repository.PaymentCategories.
                      result = ReadList<Payment, PaymentCategory>(
                             FACTORY.Create<Payment, PaymentCategory>,
                             @"SELECT
	[PaymentID] AS [ID]
    , [PaymentCategoryID] AS [CategoryID]
	, [Name]
    , [DisplayAs]
FROM
	[Transaction].[Payments] WITH(nolock)
WHERE
    [PaymentID] IN
	(
		SELECT [ID] FROM @Keys
	)
ORDER BY
	[PaymentID] ASC;",
                             repository.PaymentCategories,
                             PARAMS.Prepare<long>(ProcessID, keys));
                  })
                  .Case<Register>(x => {
                      // A register is returned only if its controller, and that controller's
                      // location, both have a Status other than 'N' and the controller's ModelID
                      // is outside the listed values. A register with no camera gets CameraNumber
                      // -1, VideoHQ 0 and VideoLQ 0. repository.Controllers is converted with
                      // AsConcurrentSortedList<Controller>() to match the factory's lookup type.
                      result = ReadList<Register, Controller, RegisterModel>(
                             FACTORY.Create<Register, Controller, RegisterModel>,
                             @"SELECT
    R.[RegisterID] AS [ID]
	, R.[RegisterGUID] AS [GUID]
    , R.[ControllerID]	
    , R.[ModelID]
	, R.[Name]
    , R.[Number]
	, ISNULL(C.[Number], -1) as CameraNumber
    , ISNULL(C.[VideoHQ], 0) as VideoHQ
    , ISNULL(C.[VideoLQ], 0) as VideoLQ
FROM
	[Register].[Registers] R WITH(nolock)
LEFT OUTER JOIN Camera.Cameras C WITH(nolock) ON R.CameraID = C.CameraID
WHERE
    R.[RegisterID] IN
    (
        SELECT [ID] FROM @Keys
    )
    AND
    R.[ControllerID] IN
	(
        SELECT
            [ControllerID]
        FROM
            [Location].[Controllers] AS [C] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [C].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Status] <> 'N'
			AND [C].[Status] <> 'N'
			AND [C].[ModelID] NOT IN (0, 10, 100)
        GROUP BY [ControllerID]
	);",
                             repository.Controllers.AsConcurrentSortedList<Controller>(),
                             repository.RegisterModels,
                             PARAMS.Prepare<long>(ProcessID, keys));
                  })
                  .Case<Tax>(x => {
                      // Tax needs no lookups, so the plain ReadList<T> overload is used and its
                      // type arguments are inferred.
                      result = ReadList(
                             FACTORY.Create<Tax>,
                             @"SELECT
	[TaxID] AS [ID]
	, [Name]
    , [DisplayAs]
FROM
	[Transaction].[Taxes] WITH(nolock)
WHERE
    [TaxID] IN
	(
		SELECT [ID] FROM @Keys
	)
ORDER BY
    [TaxID] ASC;",
                             PARAMS.Prepare<long>(ProcessID, keys));
                  })
                  .Default(x => {
                      // Any T without a Case stops here, before the conversion below runs.
                      throw new NotSupportedException(string.Format("Unknown type: {0}.", x));
                  });
            // Convert.ChangeType hands the object back unchanged when it already has the requested
            // type, which it does because each case built a list of T.
            return (ConcurrentSortedList<long, T>)Convert.ChangeType(result, typeof(ConcurrentSortedList<long, T>));
        }

        /// <summary>
        /// Logs the attempt number, the failing attempt's timeout and the exception message. On the
        /// first attempt of a round it also logs the SQL with every whitespace run collapsed to one
        /// space, so "SELECT\n\t[ID]" becomes "SELECT [ID]". Because the write helpers reset
        /// attempt after ten, the SQL is logged again at the start of each new round.
        /// </summary>
        protected void OnWarning(int attempt, SqlCommand command, Exception e)
        {
            logger.Warning(string.Format("attempt={0}, timeout={1}, exception={2}.", attempt, command.CommandTimeout, e.Message));
            if(attempt == 1)
                logger.Error(string.Format("SQL={0}", Regex.Replace(command.CommandText, @"\s+", " ")), null);
        }
        /// <summary>
        /// Same entries as OnWarning but at Error level; used by WriteError, whose attempt count
        /// never resets.
        /// </summary>
        protected void OnError(int attempt, SqlCommand command, Exception e)
        {
            logger.Error(string.Format("attempt={0}, timeout={1}, exception={2}.", attempt, command.CommandTimeout, e.Message), null);
            if(attempt == 1)
                logger.Error(string.Format("SQL={0}", Regex.Replace(command.CommandText, @"\s+", " ")), null);
        }
        /// <summary>
        /// Used when a Rollback itself throws in a general catch, where only the exception is
        /// reported.
        /// </summary>
        protected void OnFatal(int attempt, Exception e)
        {
            logger.Fatal(string.Format("attempt={0}, exception={1}.", attempt, e.Message), null);
        }
        /// <summary>
        /// Records a failure that ends a round or the call, with the timeout the failing command
        /// ran under.
        /// </summary>
        protected void OnFatal(int attempt, SqlCommand command, Exception e)
        {
            logger.Fatal(string.Format("attempt={0}, timeout={1}, exception={2}.", attempt, command.CommandTimeout, e.Message), null);
        }

        /// <summary>
        /// The four numbers matched here are the only SqlException errors the loops treat as
        /// transient; every other number skips retrying and goes straight to the general catch.
        /// </summary>
        private bool CanContinueOnException(int exceptionNumber)
        {
            switch (exceptionNumber)
            {
                case SQLEXCEPTION.TIMEOUT_EXPIRED:
                case SQLEXCEPTION.NETWORK_ERROR:
                case SQLEXCEPTION.CONNECTION_IS_BROKEN:
                case SQLEXCEPTION.TRANSPORT_LEVEL_ERROR:
                    return true;
                default:
                    return false;
            }
        }
    }
}
