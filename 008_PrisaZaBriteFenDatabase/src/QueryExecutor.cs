/*
 * Runs a caller-supplied delegate against a caller-supplied connection and repeats it only when
 * SQL Server reports a timeout. All four methods share one retry pattern: one initial call, then
 * up to databaseConnectionTries further calls with no pause, stopping at the first success. Any
 * SqlException that is not a timeout is rethrown at once, and the first timeout exception is
 * rethrown once the retries are used up. The connection is never opened, closed or replaced here,
 * so every retry reuses the same object.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Emulates standard connected semantics for DAAB.
    /// </summary>
    public class QueryExecutor : IQueryExecutor
    {
        /// <summary>
        /// Number of retries after the first timed-out call, not total attempts; zero or a negative
        /// value means the delegate runs only once.
        /// </summary>
        private int databaseConnectionTries;

        public QueryExecutor(int databaseConnectionTries)
        {
            this.databaseConnectionTries = databaseConnectionTries;
        }

        #region db access methods

        /// <summary>
        /// Connects, executes the <i>command</i> and returns.
        /// </summary>
        /// <typeparam name="T">Result type.</typeparam>
        /// <param name="connection"></param>
        /// <param name="query">Stands for db access method.</param>
        /// <returns>Whatever given access method returns.</returns>
        public T ExecuteOver<T>(System.Data.IDbConnection connection, Func<System.Data.IDbConnection, T> query)
        {
            // Counts retries from 1. Example with databaseConnectionTries = 3: call 1 times out,
            // retries 1, 2 and 3 time out too, the counter reaches 4 and the loop ends, so the
            // delegate ran four times and the first exception is thrown.
            int databaseReConnectionTries = 1;

            try {
                return query( connection );
            }
            catch( SqlException e ) {
                // Only a SqlException with the timeout number triggers retries; other SqlException
                // numbers fall through to throw e, and exceptions of other types are not caught at
                // all.
                if( e.Number == SQLEXCEPTION.TIMEOUT_EXPIRED ) {

                    for( ; databaseReConnectionTries <= databaseConnectionTries; ) {
                        if( databaseReConnectionTries <= databaseConnectionTries ) {
                            try {
                                return query( connection );
                            }
                            catch( SqlException e1 ) {
                                // A timeout during a retry advances the counter, while any other
                                // SQL error stops retrying and surfaces that newer exception.
                                if( e1.Number == SQLEXCEPTION.TIMEOUT_EXPIRED ) {
                                    databaseReConnectionTries++;
                                    continue;
                                }
                                else {
                                    throw e1;
                                }
                            }
                        }
                    }
                }
                // Reached on a non-timeout first error or after all retries time out; it throws
                // the first exception rather than the last timeout, and throw e resets its stack
                // trace to this line.
                throw e;
            }
        }

        /// <summary>
        /// Connects, executes the <i>command</i> and returns asynchronously
        /// </summary>
        /// <typeparam name="T">Result type.</typeparam>
        /// <param name="connection"></param>
        /// <param name="query">Stands for db access method.</param>
        /// <returns>Whatever given access method returns.</returns>
        public async Task<T> ExecuteOverAsync<T>(System.Data.IDbConnection connection, Func<System.Data.IDbConnection, Task<T>> query)
        {
            int databaseReConnectionTries = 1;

            try {
                // The await sits inside the try, so a faulted task and an exception thrown before
                // the task is returned are both caught and retried the same way.
                return await query( connection );
            }
            catch( SqlException e ) {
                if( e.Number == SQLEXCEPTION.TIMEOUT_EXPIRED ) {

                    for( ; databaseReConnectionTries <= databaseConnectionTries; ) {
                        if( databaseReConnectionTries <= databaseConnectionTries ) {
                            try {
                                return await query( connection );
                            }
                            catch( SqlException e1 ) {
                                if( e1.Number == SQLEXCEPTION.TIMEOUT_EXPIRED ) {
                                    databaseReConnectionTries++;
                                    continue;
                                }
                                else {
                                    throw e1;
                                }
                            }
                        }
                    }
                }
                throw e;
            }
        }

        /// <summary>
        /// Connects, executes the <i>command</i> and returns.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="query">Stands for db access method.</param>
        public void ExecuteOver(System.Data.IDbConnection connection, Action<System.Data.IDbConnection> query)
        {
            int databaseReConnectionTries = 1;

            try {
                query( connection );
            }
            catch( SqlException e ) {
                if( e.Number == SQLEXCEPTION.TIMEOUT_EXPIRED ) {

                    for( ; databaseReConnectionTries <= databaseConnectionTries; ) {
                        if( databaseReConnectionTries <= databaseConnectionTries ) {
                            try {
                                query( connection );
                                // Without this return the loop would call the delegate again after
                                // a success.
                                return;
                            }
                            catch( SqlException e1 ) {
                                if( e1.Number == SQLEXCEPTION.TIMEOUT_EXPIRED ) {
                                    databaseReConnectionTries++;
                                    continue;
                                }
                                else {
                                    throw e1;
                                }
                            }
                        }
                    }
                }
                throw e;
            }
        }

        /// <summary>
        /// Connects, executes the <i>command</i> and returns asynchronously.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="query">Stands for db access method.</param>
        public async Task ExecuteOverAsync(System.Data.IDbConnection connection, Func<System.Data.IDbConnection, Task> query)
        {
            int databaseReConnectionTries = 1;

            try {
                await query( connection );
            }
            catch( SqlException e ) {
                if( e.Number == SQLEXCEPTION.TIMEOUT_EXPIRED ) {

                    for( ; databaseReConnectionTries <= databaseConnectionTries; ) {
                        if( databaseReConnectionTries <= databaseConnectionTries ) {
                            try {
                                // Same early return as the synchronous version; the awaited task
                                // must complete before the method returns.
                                await query( connection );
                                return;
                            }
                            catch( SqlException e1 ) {
                                if( e1.Number == SQLEXCEPTION.TIMEOUT_EXPIRED ) {
                                    databaseReConnectionTries++;
                                    continue;
                                }
                                else {
                                    throw e1;
                                }
                            }
                        }
                    }
                }
                throw e;
            }
        }
        #endregion
    }
}
