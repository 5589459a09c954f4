/*
 * Ties a stored message (its ID, type and creation time) to the parsed object it produced, and
 * derives SQL table names from that pair. InTableName builds an input table name from ParserType
 * and MessageType. OutTableName picks a database and table by the object's runtime type. The
 * database names start as built-in defaults until UpdateDatabases replaces them from the
 * configuration's connection strings. A new reference starts with ParserType UNKNOWN, so
 * UpdateParserType should run before InTableName is read.
 */
using System;
using System.Data.SqlClient;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Communication
{
    public class MessageReference
    {
        public long MessageId { get; }
        public MessageType MessageType { get; set; }
        public ParserType ParserType { get; set; }
        public DateTime MessageCreatedOn { get; }
        public DBParserObject DbParserObject { get; }

        /// <summary>
        /// Enum names are used as text. For example, parser IXNOLIN with CASH_OPERATION gives
        /// [IN].[SNS_CASHOPERATIONS], while any other parser P with DATA gives [IN].[P_DATA].
        /// </summary>
        public string InTableName
        {
            get
            {
                // Special case for this parser type
                string firstPart = this.ParserType == ParserType.IXNOLIN ? $"[IN].[SNS" : $"[IN].[{this.ParserType}";
                //Exception for Data Type because is just plural without "S"
                string secondPart = this.MessageType == MessageType.DATA ? $"{this.MessageType}]" : $"{this.MessageType.ToString().Replace("_", string.Empty)}S]";
                return firstPart + "_" + secondPart;
            }
        }

        public string OutTableName
        {
            get
            {
                // CashOperation objects go to the same sales table as Transaction objects.
                if (DbParserObject is Transaction || DbParserObject is CashOperation)
                    return $"[{_salesDatabase}].[Transaction].[Transactions]";
                else if (DbParserObject is TimeClock)
                    return $"[{_laborDatabase}].[Employee].[EmployeeAttendances]";
                else if (DbParserObject is Report)
                    return $"[{_reportsDatabase}].[Register].[Reports]";
                else
                    return $"{typeof(Report)}";
            }
        }

        private string _salesDatabase = "EZ360Sales";
        private string _laborDatabase = "EZ360Labor";
        private string _reportsDatabase = "EZ360Reports";

        public MessageReference(long messageId, MessageType messageType, DateTime messageCreatedOn, DBParserObject dbParserObject)
        {
            this.ParserType = ParserType.UNKNOWN;

            this.MessageId = messageId;
            this.MessageType = messageType;
            this.MessageCreatedOn = messageCreatedOn;
            this.DbParserObject = dbParserObject;
        }

        public void UpdateDatabases(ParserConfiguration configuration)
        {
            // Only the Initial Catalog of each connection string is kept. A string without one
            // yields an empty database name, and a string the builder cannot parse throws.
            _salesDatabase = GetDatabaseName(configuration.DBConnections.SalesConnectionString);
            _laborDatabase = GetDatabaseName(configuration.DBConnections.LaborConnectionString);
            _reportsDatabase = GetDatabaseName(configuration.DBConnections.ReportsConnectionString);
        }

        /// <summary>
        /// Updates the parser type
        /// and updates the message type if the parser is of DATA type
        /// </summary>
        /// <param name="parserType"></param>
        public void UpdateParserType(ParserType parserType)
        {
            this.ParserType = parserType;
            // Matches on the enum name, so every parser type whose name starts with MN forces
            // DATA. MessageType is never switched back if a later call passes a different parser
            // type.
            if (ParserType.ToString().StartsWith("MN")) // is a data parser
            {
                MessageType = MessageType.DATA;
            }
        }

        private string GetDatabaseName(string connectionString)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            return builder.InitialCatalog;
        }

        public MessageReference Clone(DBParserObject dbParserObject)
        {
            // A null argument reuses the current object. The clone goes through the constructor,
            // so it reports ParserType UNKNOWN and the default database names until
            // UpdateParserType and UpdateDatabases are run on it.
            if (dbParserObject == null)
            {
                dbParserObject = this.DbParserObject;
            }
            return new MessageReference(MessageId, MessageType, MessageCreatedOn, dbParserObject);
        }
    }
}
