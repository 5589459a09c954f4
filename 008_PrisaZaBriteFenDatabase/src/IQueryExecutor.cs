using System;
using System.Data;
using System.Threading.Tasks;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Runs a delegate over a caller-supplied connection and retries only on timeouts, with sync
    /// and async forms for calls that return a value and calls that do not.
    /// Each method runs the given query against the caller's connection; the async overloads return
    /// the query's task.
    /// </summary>
    public interface IQueryExecutor
    {
        T ExecuteOver<T>(IDbConnection connection, Func<IDbConnection, T> query);
        Task<T> ExecuteOverAsync<T>(IDbConnection connection, Func<IDbConnection, Task<T>> query);
        void ExecuteOver(IDbConnection connection, Action<IDbConnection> query);
        Task ExecuteOverAsync(IDbConnection connection, Func<IDbConnection, Task> query);
    }
}
