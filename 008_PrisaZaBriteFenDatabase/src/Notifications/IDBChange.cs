/*
 * Declares a database change that can be passed through the event aggregator and applied against a
 * DbContextsManager and Repository as an execute, delete, insert or update operation.
 */
using System;
using PrisaZa.EventBasedCommunication;
using PrisaZa.BriteFen.Objects;

namespace PrisaZa.BriteFen.Database.Notifications
{
    public interface IDBChange : IEventAggregatorItem
    {
        void Execute(DbContextsManager dbm, Repository repository);
        /// <summary>
        /// Same as the overload above, but also hands the implementation an Action&lt;string&gt;;
        /// the interface does not fix what string it receives.
        /// </summary>
        void Execute(Action<string> action, DbContextsManager dbm, Repository repository);
        void Delete(DbContextsManager dbm, Repository repository);
        void Delete(Action<string> action, DbContextsManager dbm, Repository repository);
        void Insert(DbContextsManager dbm, Repository repository);
        void Insert(Action<string> action, DbContextsManager dbm, Repository repository);
        void Update(DbContextsManager dbm, Repository repository);
        void Update(Action<string> action, DbContextsManager dbm, Repository repository);
    }
}
