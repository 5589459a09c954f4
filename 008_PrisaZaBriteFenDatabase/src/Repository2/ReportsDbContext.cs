/*
 * Loads report tags and report types from the Register tables into an in-memory repository, and
 * writes reports, receipt bodies and register events back with SQL MERGE statements fed by
 * parameters built in SqlParameterFactory. Writing reports takes two steps in a fixed order. First
 * the report merge runs and its OUTPUT rows are read back so the database IDs can be copied onto
 * the report objects. Then the receipt bodies are merged into ReportContents, matched by business
 * day and ReportID. Failures are logged and returned as false instead of being thrown.
 */
using Dapper;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Dictionaries;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Registers;
using PrisaZa.BriteFen.Objects.Reports;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public class ReportsDbContext : DbContext
    {
        /// <summary>
        /// Passes every setting through to DbContext unchanged and adds the fixed name "Reports",
        /// so this constructor has no logic of its own.
        /// </summary>
        public ReportsDbContext(long processID, string connectionString, int commandTimeout, int commandTimeoutInterval, ParserType parserType, int databaseConnectionTries, int delayAfterDatabaseError) : base(processID, connectionString, commandTimeout, commandTimeoutInterval, parserType, "Reports", databaseConnectionTries, delayAfterDatabaseError)
        {

        }

        /// <summary>
        /// Makes two reads in a row. The tag list replaces the one already held by the language
        /// dictionary factory. Each report type is added to repository.ReportTypes, so calling this
        /// again adds the types a second time rather than replacing them.
        /// </summary>
        public void UpdateRepository(Objects.Repository repository)
        {
            LogInformation($"Repository is being updated.");

            // Get report tags...
            const string sqlReportTags = @"SELECT
    [ContentTagID] AS [ID]
    , [Name]	
    , [Value] As [DisplayAs]
FROM
    [Register].[ContentTags] WITH(nolock)
ORDER BY 
    [ContentTagID] ASC;";

            // The column aliases rename ContentTagID to ID and Value to DisplayAs so Dapper can
            // map the columns onto TagContent by name; WITH(nolock) lets the read see rows from
            // transactions that have not committed.
            var reportTags = Read<TagContent>(sqlReportTags)
                .AsConcurrentSortedList();

            // Assigning the field swaps in the whole new list at once, so tags loaded earlier are
            // dropped rather than merged.
            repository.DictionaryStorage.LanguageDictionaryStorageFactory.reportTags = reportTags;

            LogInformation($"Report tags: {reportTags.Count}");

            // Get report types...
            const string sqlReportTypes = @"SELECT
    [ReportTypeID] AS [ID]
    , [RegisterModelID]
    , [Name]
    , [DisplayAs]
FROM
    [Register].[ReportTypes] WITH(nolock)
ORDER BY
    [ReportTypeID] ASC;";

            var reportTypes = Read<ReportType>(sqlReportTypes)
                .AsSortedList();
            LogInformation($"Report types: categories: {reportTypes.Count}");

            // Copies each key/value pair of the sorted list into repository.ReportTypes in order.
            reportTypes
                .ForEach((r) => repository.ReportTypes.Add(r.Key, r.Value));

            LogInformation($"Repository has been updated.");
        }

        /// <summary>
        /// Returns false as soon as a merge fails. The report merge and the receipt merge are
        /// separate calls, so a false caused by the receipt step comes after the report rows are
        /// already written and the IDs already set on the objects.
        /// </summary>
        public bool WriteReports(ICollection<Report> reports)
        {
            // Declare results...
            ICollection<ReportMergeModel> results = null;

            // Update reports...
            try
            {
                // Matches on Key, Number, business day, location, register and report type. A
                // matched row changes only EmployeeID, OriginalID, VideoDateTime and the modified
                // stamps. OUTPUT returns a row for inserted and updated reports alike, carrying
                // ReportID and an IsNew bit that is 1 only for inserts. This gives the loop below
                // an ID for existing reports too.
                results = Read<ReportMergeModel>(
                    @"MERGE INTO
                [Register].[Reports] AS [R]
            USING
                @Reports AS [X]
            ON
                [R].[Key] = [X].[Key]
                AND
                [R].[Number] = [X].[Number]
                AND
                [R].[BusinessDayKey] = [X].[BusinessDayKey]
                AND
                [R].[LocationID] = [X].[LocationID]
                AND
                [R].[RegisterID] = [X].[RegisterID]
                AND
                [R].[ReportTypeID] = [X].[ReportTypeID]
            WHEN MATCHED THEN
                UPDATE
                    SET
                       [EmployeeID] = [X].[EmployeeID]
                        , [OriginalID] = [X].[OriginalID]
                        , [VideoDateTime] = [X].[VideoDateTime]
                        , [ModifiedBy] = @ProcessID
                        , [ModifiedOn] = GETUTCDATE()
            WHEN NOT MATCHED THEN
                INSERT
                (
                    [BusinessDayKey]
                    , [LocationID]
                    , [RegisterID]
                    , [ReportTypeID]
                    , [Date]
                    , [BusinessTimeKey]
                    , [BusinessTimeExtKey]
                    , [Key]
                    , [Description]
                    , [Number]
                    , [EmployeeID]
                    , [ManagerID]
                    , [OriginalID]
                    , [VideoDateTime]
                    , [ModifiedBy]         
                )
                VALUES
                (
                    [BusinessDayKey]
                    , [LocationID]
                    , [RegisterID]
                    , [ReportTypeID]
                    , [Date]
                    , [BusinessTimeKey]
                    , [BusinessTimeExtKey]
                    , [Key]
                    , [Description]
                    , [Number]
                    , [EmployeeID]
                    , [ManagerID]
                    , [OriginalID]
                    , [VideoDateTime]
                    , @ProcessID   

                )
            OUTPUT
                [INSERTED].[ReportID]
                , [INSERTED].[BusinessDayKey]
                , [INSERTED].[BusinessTimeKey]
                , [INSERTED].[BusinessTimeExtKey]
                , [INSERTED].[LocationID]
                , [INSERTED].[RegisterID]
                , [INSERTED].[Key]
                , [INSERTED].[ReportTypeID]
                , [INSERTED].[Number]
                , CAST( (
                    CASE
                        WHEN $ACTION = 'INSERT' THEN 1
                        WHEN $ACTION = 'UPDATE' THEN 0
                        ELSE 0
                    END
                ) AS bit ) AS [IsNew];",
                    SqlParameterFactory.ReportInsert(ProcessID, reports));

                // The count logged is the number of reports passed in, not the number of rows the
                // merge touched.
                LogTrace($"New reports ({reports.Count}) have been written.");
            }
            catch (Exception e)
            {
                // Returning here keeps the sorting below from running while results is still null.
                LogError($"New reports have not been written. Error message: {e.Message}.", e);
                return false;
            }

            // Enhance reports...
            var reportsOrdered = reports
                    .OrderBy((r) => r.Key)
                    .ThenBy((r) => r.BusinessDayKey)
                    .ThenBy((r) => r.Location.ID)
                    .ThenBy((r) => r.Register.ID)
                    .ThenBy((r) => r.ReportType?.ID)
                .AsList();

            // OUTPUT rows come back in no guaranteed order, so they are sorted by the same keys as
            // the reports before IDs are matched up.
            var resultsOrdered = results
                .OrderBy((r) => r.Key)
                .ThenBy((r) => r.BusinessDayKey)
                .ThenBy((r) => r.LocationID)
                .ThenBy((r) => r.RegisterID)
                .ThenBy((r) => r.ReportTypeID)
            .AsList();

            // With three reports sorted by the shared keys, the first report takes the ReportID of
            // the first sorted output row, the second takes the second, and so on.
            for (int i = 0; i < reportsOrdered.Count; i++)
            {
                // Pairs each report with its merge output by position after both lists were sorted
                // by Key, business day, location, register and type. This holds only when every
                // report produced exactly one output row and the keys order the same way in both
                // lists; reports that differ only in Number can still swap IDs.
                reportsOrdered[i].ID = resultsOrdered[i].ReportID;
            }

            // Get receipts...
            var receipts = reports
                .Where((r) => r.Receipt != null)
                .Select((r) => r.Receipt)
            .AsList();

            // Only reports that carry a Receipt contribute a body. When none do, the content merge
            // is skipped and the method returns true.
            if (receipts.Any())
            {
                // Update reports body...
                try
                {
                    // Content rows are matched by business day and ReportID, so this merge must
                    // come after the report merge and the ID assignment above. A matched row has
                    // its Body replaced. ModifiedOn here uses server local time (GETDATE), while
                    // the report merge stamps in UTC.
                    Execute(@"MERGE INTO
                [Register].[ReportContents] AS [RR]
            USING
                @Receipts AS [R]
            ON
                [RR].[BusinessDayKey] = [R].[BusinessDayKey]
                AND
                [RR].[ReportID] = [R].[ReportID]
            WHEN MATCHED THEN
                UPDATE
                    SET
                        [Body] = [R].[Body]
                        , [ModifiedOn] = GETDATE()
                        , [ModifiedBy] = @ProcessID
                        , [BusinessDayKey] = [R].[BusinessDayKey]
            WHEN NOT MATCHED THEN
                INSERT
                (
                    [ReportID]
                    , [Body]
                    , [CreatedBy]
                    , [BusinessDayKey]
                )
                VALUES
                (
                    [ReportID]
                    , [Body]
                    , @ProcessID
                    , [BusinessDayKey]
                );",
                        SqlParameterFactory.ReportReceiptInsert(ProcessID, receipts));

                    // The count logged is that of all reports passed in. For example, ten reports
                    // of which three carry receipts log 10.
                    LogTrace($"New reports receipts ({reports.Count()}) have been written.");
                }
                catch (Exception e)
                {
                    LogError($"New report receipts have not been written. Error message: {e.Message}", e);
                    return false;
                }
            }

            // Reached only when the report merge succeeded and the receipt merge either succeeded
            // or was skipped.
            return true;
        }

        /// <summary>
        /// Merges events matched on business day, location, register, event type and Date. A match
        /// only refreshes ModifiedOn and ModifiedBy, so VideoDateTime on an existing event keeps
        /// its first value. The OUTPUT rows are used only for the count logged below and are not
        /// copied back onto the RegisterEvent objects.
        /// </summary>
        public bool WriteRegisterEvents(ICollection<RegisterEvent> registerEvents)
        {
            // Update register events...
            try
            {
                var results = Read<RegisterEventModel>(
                        @"MERGE INTO
                    [Register].[Events] AS [E]
                USING 
                    @RegisterEvents AS [RE]
                ON
                    [E].[BusinessDayKey] = [RE].[BusinessDayKey]
                    AND [E].[LocationID] = [RE].[LocationID]
                    AND [E].[RegisterID] = [RE].[RegisterID]
                    AND [E].[EventTypeID] = [RE].[EventTypeID]
                    AND [E].[Date] = [RE].[Date]
                WHEN MATCHED THEN
                    UPDATE SET
                        [ModifiedOn] = GETUTCDATE()
                        , [ModifiedBy] = @ProcessID
                WHEN NOT MATCHED THEN
                    INSERT 
                    ( 
                        [BusinessDayKey]
                        , [LocationID]
                        , [RegisterID]
                        , [EventTypeID]
                        , [Date]
                        , [VideoDateTime]
                        , [CreatedOn]
                        , [CreatedBy]
                    )
                    VALUES 
                    ( 
                        [RE].[BusinessDayKey]
                        , [RE].[LocationID]
                        , [RE].[RegisterID]
                        , [RE].[EventTypeID]
                        , [RE].[Date]
                        , [RE].[VideoDateTime]
                        , GETUTCDATE()
                        , @ProcessID
                    )
                    OUTPUT
                       [INSERTED].[EventID]
                       , [INSERTED].[BusinessDayKey]
                       , [INSERTED].[LocationID]
                       , [INSERTED].[RegisterID]
                       , [INSERTED].[EventTypeID]
                       , [INSERTED].[Date]
                       , [INSERTED].[VideoDateTime];",
                        SqlParameterFactory.RegisterEventInsert(ProcessID, registerEvents));

                // MERGE OUTPUT returns both inserted and updated rows, so this count covers events
                // that already existed as well as new ones.
                LogTrace($"New register events ({results.Count}) have been merged.");
            }
            catch (Exception e)
            {
                LogError($"New register events have not been merged. Error message {e.Message}", e);
                // As in WriteReports, the exception is logged and turned into false, so callers
                // must check the return value to learn of the failure.
                return false;
            }
            return true;
        }
    }
}
