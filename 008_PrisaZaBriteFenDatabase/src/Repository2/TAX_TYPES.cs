/*
 * Reads tax types and upserts them by Name. MERGE stores a new tax's Name upper-cased and
 * DisplayAs as received. The ModifiedBy self-assignment changes nothing but returns existing taxes
 * in OUTPUT, so every input name gets its TaxID.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class TAX_TYPES
        {
            #region SELECT

            /// <summary>
            /// Selects tax types.
            /// </summary>
            internal const string SELECT = @"SELECT
    [TaxID] AS [ID]
    , [Name]
FROM
    [Transaction].[Taxes] WITH(nolock)
ORDER BY
    [TaxID] ASC;";

            /// <summary>
            /// Returns the same rows as SELECT, with DisplayAs added.
            /// </summary>
            internal const string SELECT_ALL = @"SELECT
    [TaxID] AS [ID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Taxes] WITH(nolock)
ORDER BY
    [TaxID] ASC;";

            internal const string SELECT_BY_IDS = @"SELECT
    [TaxID] AS [ID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Taxes] WITH(nolock)
WHERE
    [TaxID] IN
    (
        SELECT [ID] FROM @Keys
    )
ORDER BY
    [TaxID] ASC;";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges tax types.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Transaction].[Taxes] AS [T]
USING
    @Taxes AS [X]
ON
    [T].[Name] = [X].[Name]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [T].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    (
        [Name]
        , [DisplayAs]
        , [CreatedBy]
    )
    VALUES
    (
        UPPER( [X].[Name] )
        , [X].[Name]
        , @ProcessID
    )
OUTPUT
    INSERTED.[TaxID] AS [ID]
    , INSERTED.[Name];";

            #endregion
        }
    }
}
