using System;
using System.Data;
using System.Threading.Tasks;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Each method runs the given query against the caller's connection; the async overloads return
    /// the query's task.
    /// </summary>
    public interface IQueryExecutor
    {
        void ExecuteOver(IDbConnection connection, Action<IDbConnection> query);

        T ExecuteOver<T>(IDbConnection connection, Func<IDbConnection, T> query);

        Task ExecuteOverAsync(IDbConnection connection, Func<IDbConnection, Task> query);

        Task<T> ExecuteOverAsync<T>(IDbConnection connection, Func<IDbConnection, Task<T>> query);
    }
}
