/*
 * Upserts register reports and stores their contents. MERGE matches on Key, Number, business day,
 * location, register and report type. A match replaces EmployeeID, OriginalID and VideoDateTime
 * and leaves Date, Description and ManagerID as they were. OUTPUT returns ReportID with the key
 * columns and an IsNew bit that is 1 only for inserted rows, which tells new reports apart from
 * repeats.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class REPORTS
        {
            #region MERGE

            /// <summary>
            /// Merges new reports.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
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
                ) AS bit ) AS [IsNew];";

            /// <summary>
            /// Stores one content body per (BusinessDayKey, ReportID). The ReportID values come
            /// from MERGE's OUTPUT, so MERGE has to run first for new reports. A match replaces
            /// Body and stamps ModifiedOn with the server's local GETDATE(); nothing is returned.
            /// </summary>
            internal const string MERGE_RECEIPTS = @"MERGE INTO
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
                );";

            #endregion

            private const string SELECT_TYPES = @"
SELECT
    [ReportTypelID] AS [ID]
    , [Name]
FROM
    [Register].[ReportTypes] with(nolock);";
        }
    }
}
