/*
 * Lists product subcategories and upserts them within their category. MERGE matches on Name and
 * CategoryID, so one name can exist under several categories. New rows store Name upper-cased and
 * DisplayAs as received. The no-op ModifiedBy update makes matched rows appear in OUTPUT, so the
 * caller gets a SubcategoryID for every input row.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class PRODUCT_SUBCATEGORIES
        {
            #region SELECT

            /// <summary>
            /// Select product sub categories.
            /// </summary>
            internal const string SELECT = @"SELECT
    [CategoryID]
    , [SubcategoryID] AS [ID]
    , [Name]
FROM
    [Product].[Subcategories] WITH(nolock)
ORDER BY
    [SubcategoryID] ASC;";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges product subcategories.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Product].[Subcategories] AS [C]
USING 
    @Subcategories AS [T]
ON
    [C].[Name] = [T].[Name]
    AND	
    [C].[CategoryID] = [T].[CategoryID]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [Name]
        , [DisplayAs]
        , [CategoryID]
        , [CreatedBy]
    )
    VALUES 
    ( 
        UPPER( [T].[Name] )
        , [T].[Name]
        , [T].[CategoryID]
        , @ProcessID
    )
OUTPUT
    [INSERTED].[SubcategoryID]
    , [INSERTED].[Name]
    , [INSERTED].[CategoryID];";

            #endregion
        }
    }
}
