/*
 * Holds the connection, location, column, filter and type that describe one table, and derives a
 * three-part name and a text dump from those settable properties.
 */
using PrisaZa.BriteFen.Objects;
using System;

namespace PrisaZa.BriteFen.Database.Notifications
{
    [Obsolete]
    public class NotifiedTable
    {
        public Type Type { get; set; }

        public string ConnectionString { get; set; }

        public string Database { get; set; }

        public string Schema { get; set; }

        public string Table { get; set; }

        public string Column { get; set; }

        public string Filter { get; set; }

        /// <summary>
        /// Joins the parts with dots, so Database "Db", Schema "dbo" and Table "T" give "Db.dbo.T";
        /// a null part becomes empty.
        /// </summary>
        public string FullTableName { get => string.Format("{0}.{1}.{2}", Database, Schema, Table); }

        public override string ToString()
        {
            return string.Format("[{0}: Database={1}, Schema={2}, Table={3}, Column={4}, Type={5}, ConnectionString={6}]", GetType().Name, Database, Schema, Table, Column, Type, ConnectionString);
        }
    }
}
