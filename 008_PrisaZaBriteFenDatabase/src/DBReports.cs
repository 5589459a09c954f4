/*
 * Loads report tags and report types from the Register schema into a shared repository, and writes
 * batches of reports with their receipt bodies back to it through the base class's read and write
 * helpers. UpdateRepository reads two lookup tables with ReadList and copies the types into
 * repository.ReportTypes. Write<T> accepts only sequences of Report and passes them to
 * WriteReports; any other element type throws. WriteReports merges the report rows first, then
 * merges the bodies of the non-null receipts, so the second step runs only after the first has
 * succeeded.
 */
namespace PrisaZa.BriteFen.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using PrisaZa.BriteFen.Objects;
    using PrisaZa.BriteFen.Objects.Dictionaries;
    using PrisaZa.BriteFen.Objects.Parsers;
    using PrisaZa.BriteFen.Objects.Receipts;
    using PrisaZa.BriteFen.Objects.Reports;

    /// <summary>
    /// The database DBReports layer.
    /// </summary>
    public class DBReports : DB
    {
        /// <summary>
        /// Data object type as <see cref="string"/>.
        /// </summary>
        string type;

        /// <summary>
        /// Initializes a new instance of the <see cref="DBReports"/> class.
        /// </summary>
        /// <param name="id">Database type.</param>
        /// <param name="processID">Process id from master luncher.</param>
        /// <param name="connectionString">Database connection string.</param>
        /// <param name="delayAfterError">Delay after error.</param>
        /// <param name="commandTimeout">Command timeout.</param>
        /// <param name="commandTimeoutInterval">Command timeout interval.</param>
        /// <param name="parserType">Associated parser type.</param>
        public DBReports(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType)
            : base(id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType)
        {
            // GetType() gives the runtime class, so a derived class's name, not DBReports,
            // prefixes every log message.
            this.type = this.GetType().Name;
        }

        /// <summary>
        /// Update repository.
        /// </summary>
        /// <param name="repository">Repository object.</param>
        /// <param name="parserType">Associated parser type.</param>
        public void UpdateRepository(Repository repository, ParserType parserType)
        {
            logger.Information($"{this.type}: Repository is being updated.", parserType, this.ProcessID);

            var types = (ConcurrentSortedList<long, ReportType>)null;

            // Assigning the result replaces whatever tag list the factory held before; rows come
            // back ordered by ContentTagID and the key column is aliased to ID.
            repository.DictionaryStorage.LanguageDictionaryStorageFactory.reportTags = ReadList<TagContent>(FACTORY.Create<TagContent>, "SELECT\n    [ContentTagID] AS [ID]\n    , [Name]\t\n    , [Value]\nFROM\n\t[Register].[ContentTags] WITH(nolock)\nORDER BY \n    [ContentTagID] ASC;");
            logger.Information($"{this.type}: Report tags: {repository.DictionaryStorage.LanguageDictionaryStorageFactory.reportTags.Count}", parserType, this.ProcessID);
            // ReportTypeID is aliased to ID as well, and the rows are ordered by it, so the
            // returned list is keyed by that ID.
            types = ReadList<ReportType>(FACTORY.Create<ReportType>, "SELECT\n\t[ReportTypeID] AS [ID]\n    , [RegisterModelID]\n\t, [Name]\n    , [DisplayAs]\nFROM\n\t[Register].[ReportTypes] WITH(nolock)\nORDER BY\n    [ReportTypeID] ASC;");
            logger.Information($"{this.type}: Report types: categories: {types.Count}", parserType, this.ProcessID);
            // Each pair read is added to repository.ReportTypes under the same key it had in the
            // list just read.
            types.ForEach(type =>
            {
                repository.ReportTypes.Add(type.Key, type.Value);
            });
            logger.Information($"{this.type}: Repository has been updated.", parserType, this.ProcessID);
        }

        /// <summary>
        /// Write list of <see cref="DBObject"/> to the database.
        /// </summary>
        /// <param name="list">List of objects.</param>
        /// <returns>Is written.</returns>
        public bool Write<T>(IEnumerable<T> list)
            where T : DBObject
        {
            bool result = false;

            // The match tests the runtime type of the sequence, so List<Report> passes, but a
            // List<DBObject> that happens to hold only reports does not and falls to the
            // exception.
            if(list is IEnumerable<Report> reports)
            {
                result = this.WriteReports(reports);
            }
            else
            {
                // Unsupported types throw rather than returning false, so a false result from this
                // method always means a failed report write.
                throw new NotSupportedException($"Unknown type: {typeof(T)}.");
            }

            return result;
        }

        /// <summary>
        /// Write reports.
        /// </summary>
        /// <param name="reports">Reports.</param>
        /// <returns>Is written.</returns>
        bool WriteReports(IEnumerable<Report> reports)
        {
            // Rows match on Key, Number, BusinessDayKey, LocationID, RegisterID and ReportTypeID
            // together. A match only refreshes EmployeeID, OriginalID, VideoDateTime and the audit
            // columns, using a UTC timestamp; otherwise a full row is inserted with ModifiedBy set
            // to the process id. OUTPUT returns the new ReportID and an IsNew bit that is 1 for an
            // insert and 0 for an update.
            if (this.Write<Report>(FACTORY.Update, "MERGE INTO\n\t\t\t\t[Register].[Reports] AS [R]\n\t\t\tUSING\n\t\t\t\t@Reports AS [X]\n\t\t\tON\n                [R].[Key] = [X].[Key]\n                AND\n                [R].[Number] = [X].[Number]\n                AND\n\t\t\t\t[R].[BusinessDayKey] = [X].[BusinessDayKey]\n\t\t\t\tAND\n\t\t\t\t[R].[LocationID] = [X].[LocationID]\n\t\t\t    AND\n\t\t\t    [R].[RegisterID] = [X].[RegisterID]\n\t\t\t    AND\n\t\t\t    [R].[ReportTypeID] = [X].[ReportTypeID]\n\t\t\tWHEN MATCHED THEN\n\t\t\t\tUPDATE\n\t\t\t\t\tSET\n\t\t\t           [EmployeeID] = [X].[EmployeeID]\n\t\t\t            , [OriginalID] = [X].[OriginalID]\n\t\t\t            , [VideoDateTime] = [X].[VideoDateTime]\n\t\t\t            , [ModifiedBy] = @ProcessID\n\t\t\t            , [ModifiedOn] = GETUTCDATE()\n\t\t\tWHEN NOT MATCHED THEN\n\t\t\t\tINSERT\n\t\t\t\t(\n\t\t\t\t\t[BusinessDayKey]\n\t\t\t\t\t, [LocationID]\n\t\t\t\t\t, [RegisterID]\n\t\t\t\t\t, [ReportTypeID]\n\t\t\t\t\t, [Date]\n\t\t\t\t\t, [BusinessTimeKey]\n\t\t\t\t\t, [BusinessTimeExtKey]\n\t\t\t\t\t, [Key]\n\t\t\t\t\t, [Description]\n\t\t\t        , [Number]\n\t\t\t        , [EmployeeID]\n\t\t\t\t\t, [ManagerID]\n\t\t\t        , [OriginalID]\n                    , [VideoDateTime]\n                    , [ModifiedBy]         \n\t\t\t\t)\n\t\t\t\tVALUES\n\t\t\t\t(\n\t\t\t\t\t[BusinessDayKey]\n\t\t\t\t\t, [LocationID]\n\t\t\t\t\t, [RegisterID]\n\t\t\t\t\t, [ReportTypeID]\n\t\t\t\t\t, [Date]\n\t\t\t\t\t, [BusinessTimeKey]\n\t\t\t\t\t, [BusinessTimeExtKey]\n\t\t\t\t\t, [Key]\n\t\t\t\t\t, [Description]\n\t\t\t        , [Number]\n\t\t\t        , [EmployeeID]\n\t\t\t\t\t, [ManagerID]\n\t\t\t        , [OriginalID]\n                    , [VideoDateTime]\n\t\t\t\t\t, @ProcessID   \n\n\t\t\t\t)\n\t\t\tOUTPUT\n\t\t\t\t[INSERTED].[ReportID]\n\t\t\t\t, [INSERTED].[BusinessDayKey]\n\t\t\t    , [INSERTED].[BusinessTimeKey]\n\t\t\t\t, [INSERTED].[BusinessTimeExtKey]\n\t\t\t\t, [INSERTED].[LocationID]\n\t\t\t\t, [INSERTED].[RegisterID]\n\t\t\t\t, [INSERTED].[Key]\n\t\t\t\t, [INSERTED].[ReportTypeID]\n\t\t\t    , [INSERTED].[Number]\n\t\t\t    , CAST( (\n\t\t\t        CASE\n\t\t\t\t        WHEN $ACTION = 'INSERT' THEN 1\n\t\t\t\t        WHEN $ACTION = 'UPDATE' THEN 0\n\t\t\t\t        ELSE 0\n\t\t\t        END\n\t\t\t    ) AS bit ) AS [IsNew];", PARAMS.Prepare(this.ProcessID, reports), reports))
            {
                this.logger.Trace($"{this.type}: New reports ({reports.Count()}) have been written.", this.ParserType, this.ProcessID);
            }
            else
            {
                // Returning here means no receipt bodies are written for this batch.
                this.logger.Error($"{this.type}: New reports have not been written.", this.ParserType, this.ProcessID);

                return false;
            }

            // The query is deferred, so it is evaluated again by Any and by PARAMS.Prepare. Cast
            // throws InvalidCastException at that point if a non-null receipt is not a
            // ReportReceipt.
            var receipts = reports

                // Select receipts
                .Select(x => x.Receipt)

                // Where not null
                .Where(r => r != null)

                // Cast to report receipt type
                .Cast<ReportReceipt>();

            // When no report carries a receipt, the contents merge is skipped and the method still
            // reports success.
            if (receipts.Any())
            {
                // Contents match on BusinessDayKey and ReportID. A match overwrites Body and sets
                // ModifiedOn with GETDATE, which is server-local time rather than UTC; otherwise a
                // row is inserted with CreatedBy set to the process id.
                if (this.Write("MERGE INTO\n\t\t\t\t[Register].[ReportContents] AS [RR]\n\t\t\tUSING\n\t\t\t\t@Receipts AS [R]\n\t\t\tON\n\t\t\t    [RR].[BusinessDayKey] = [R].[BusinessDayKey]\n\t\t\t    AND\n\t\t\t\t[RR].[ReportID] = [R].[ReportID]\n\t\t\tWHEN MATCHED THEN\n\t\t\t\tUPDATE\n\t\t\t\t\tSET\n\t\t\t\t\t\t[Body] = [R].[Body]\n\t\t\t\t\t\t, [ModifiedOn] = GETDATE()\n\t\t\t\t\t\t, [ModifiedBy] = @ProcessID\n\t\t\t            , [BusinessDayKey] = [R].[BusinessDayKey]\n\t\t\tWHEN NOT MATCHED THEN\n\t\t\t\tINSERT\n\t\t\t\t(\n\t\t\t\t\t[ReportID]\n\t\t\t\t\t, [Body]\n\t\t\t\t\t, [CreatedBy]\n\t\t\t        , [BusinessDayKey]\n\t\t\t\t)\n\t\t\t\tVALUES\n\t\t\t\t(\n\t\t\t\t\t[ReportID]\n\t\t\t\t\t, [Body]\n\t\t\t\t\t, @ProcessID\n\t\t\t        , [BusinessDayKey]\n\t\t\t\t);", PARAMS.Prepare(this.ProcessID, receipts)))
                {
                    this.logger.Trace($"{this.type}: New reports receipts ({reports.Count()}) have been written.", this.ParserType, this.ProcessID);
                }
                else
                {
                    // The report rows merged above stay in the database; only the method's result
                    // signals the failure.
                    this.logger.Error($"{this.type}: New reports have not been written.", this.ParserType, this.ProcessID);

                    return false;
                }
            }

            // Reached only when the reports were written and the receipts were either absent or
            // written too.
            return true;
        }
    }
}
