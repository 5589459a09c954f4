/*
 * Lists report types and upserts them per register model. MERGE matches on Name and
 * RegisterModelID, so each model has its own types. New rows use the name as given for both Name
 * and DisplayAs, without upper-casing. A match stamps @ProcessID into ModifiedBy, which also
 * brings the row into OUTPUT with its ReportTypeID.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class REPORT_TYPES
        {
            #region SELECT

            /// <summary>
            /// Selects report types.
            /// </summary>
            internal const string SELECT = @"SELECT
    [ReportTypeID] AS [ID]
    , [RegisterModelID]
    , [Name]
    , [DisplayAs]
FROM
    [Register].[ReportTypes] WITH(nolock)
ORDER BY
    [ReportTypeID] ASC;";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges report types.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Register].[ReportTypes] AS [T]
USING
    @ReportTypes AS [X]
ON
    [T].[Name] = [X].[Name]
    AND
    [T].[RegisterModelID] = [X].[RegisterModelID]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = @ProcessID
WHEN NOT MATCHED THEN
    INSERT 
    (
        [RegisterModelID]
        , [Name]
        , [DisplayAs]
        , [CreatedBy]
    )
    VALUES
    (
        [RegisterModelID]
        , [Name]
        , [Name]
        , @ProcessID
    )
OUTPUT
    INSERTED.[ReportTypeID]
    , INSERTED.[Name]
    , INSERTED.[RegisterModelID];";

            #endregion
        }
    }
}
