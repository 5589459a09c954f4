/*
 * Lists product categories and upserts them per brand. MERGE matches on Name and BrandID, so two
 * brands can each own a category of the same name. A new category stores Name upper-cased and
 * DisplayAs as received. The ModifiedBy self-assignment leaves matched rows unchanged but includes
 * them in OUTPUT with BrandID and CategoryID.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class PRODUCT_CATEGORIES
        {
            #region SELECT

            /// <summary>
            /// Selects product categories.
            /// </summary>
            internal const string SELECT = @"SELECT
    [BrandID]
    , [CategoryID] AS [ID]
    , [Name] 
FROM
    [Product].[Categories] WITH(nolock)";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges product categories.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Product].[Categories] AS [C]
USING 
    @Categories AS [T]
ON
    [C].[Name] = [T].[Name]
    AND
    [C].[BrandID] = [T].[BrandID]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [Name]
        , [DisplayAs]
        , [BrandID]
        , [CreatedBy]
    )
    VALUES 
    ( 
        UPPER( [T].[Name] )
        , [T].[Name]
        , [T].[BrandID]
        , @ProcessID
    )
OUTPUT
    [INSERTED].[BrandID]
    ,[INSERTED].[CategoryID]
    , [INSERTED].[Name];";

            #endregion
        }
    }
}
