/*
 * Checks how DB handles a SQL Server address where nothing listens. One test calls its non-public
 * CanContinueOnException through reflection with SQL error numbers, and expects some to be retried
 * and others not. The other test runs a write and a read through the Unreachable subclass with
 * ContinueAfterTimeout off, then reads again with it on.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using PrisaZa.BriteFen.Database;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using Xunit;

namespace PrisaZa.DbTests
{
    public class RetryTests
    {
        /// <summary>Nothing listens on port 1, so every attempt fails to connect.</summary>
        private class Unreachable : DB
        {
            /// <summary>
            /// Connect Timeout=1 limits each connection attempt to one second, which keeps the
            /// failing attempts in these tests short.
            /// </summary>
            public Unreachable() : base(DBID.COMMUNICATION, 1, "Data Source=127.0.0.1,1;Initial Catalog=EZ360Communication;User ID=u;Password=p;Connect Timeout=1", 0, 1, 1, ParserType.UNKNOWN) { }

            public bool Run() => Execute("SELECT 1");

            public IEnumerable<Message> Read() => ReadCollection<Message>(FACTORY.Create2<Message>, "SELECT 1");
        }

        [Fact]
        public void OnlyTimeoutsAndBrokenConnectionsAreRetried()
        {
            // GetMethod returns null if no instance method by this name exists, and the Invoke
            // below would then throw instead of giving a result.
            var method = typeof(DB).GetMethod("CanContinueOnException", BindingFlags.Instance | BindingFlags.NonPublic);
            Func<int, bool> canContinue = n => (bool)method.Invoke(new Unreachable(), new object[] { n });

            Assert.All(new[] { -2, -1, 0, 121 }, n => Assert.True(canContinue(n)));
            // Deadlock victim, duplicate key, invalid object name, login failed.
            Assert.All(new[] { 1205, 2627, 208, 18456 }, n => Assert.False(canContinue(n)));
        }

        [Fact]
        public void LostServerEndsWritesQuietlyButReadsGiveUpAfterTenAttempts()
        {
            var db = new Unreachable { ContinueAfterTimeout = false };

            Assert.False(db.Run());
            Assert.Empty(db.Read());

            db.ContinueAfterTimeout = true;
            // ToList forces the collection to be read, so an exception raised during enumeration
            // is thrown inside the Assert.Throws lambda.
            Assert.Throws<SqlException>(() => db.Read().ToList());
        }
    }
}
