/*
 * Lists discount categories and upserts them by Name alone. A new category stores Name upper-cased
 * and DisplayAs as received. The ModifiedBy self-assignment changes nothing but lets matched rows
 * appear in OUTPUT, so every input name comes back with its CategoryID.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class DISCOUNT_CATEGORIES
        {
            #region SELECT

            /// <summary>
            /// Select discount categories.
            /// </summary>
            internal const string SELECT = @"SELECT
    [CategoryID] AS [ID]
    , [Name]
FROM
    [Discount].[Categories] WITH(nolock)
ORDER BY
    [CategoryID] ASC";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges discount categories.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Discount].[Categories] AS [C]
USING 
    @Categories AS [T]
ON
    [C].[Name] = [T].[Name]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [Name]
        , [DisplayAs]
        , [CreatedBy]
    )
    VALUES 
    ( 
        UPPER( [T].[Name] )
        , [T].[Name]
        , @ProcessID
    )
OUTPUT
    [INSERTED].[CategoryID] AS [ID]
    , [INSERTED].[Name];";

            #endregion
        }
    }
}
