/*
 * Reads products by location, register model or ID, upserts product definitions, and lists the
 * product lines of one transaction. The location reads join Product.LocationProducts to the
 * location IDs in @Keys inside IN, so a product linked to several listed locations appears once.
 * They have no ORDER BY, so row order is not fixed. Every product definition read renames
 * IsModifier to IsQualifier and returns a NULL IsMealSet or IsModifier as 0.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class PRODUCTS
        {
            #region SELECT

            /// <summary>
            /// Selects products for given locations.
            /// </summary>
            internal const string SELECT = @"
SELECT
    [ProductID]
    , [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [PLU]
    , [Name]
    , [DisplayAs]
    --, ISNULL( [IsUnit], 0 ) AS [IsUnit]
    --, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsQualifier]
FROM
    [Product].[Products] WITH(nolock)
WHERE
    [ProductID] IN
    (
        SELECT
            [LP].[ProductID]
        FROM
            [Product].[LocationProducts] AS [LP] WITH(nolock)
                INNER JOIN @Keys AS [T]
                    ON [LP].[LocationID] = [T].[ID]
    )
--ORDER BY
 --   [ProductID] ASC;";

            /// <summary>
            /// Selects products for given location IDs.
            /// </summary>
            internal const string SELECT_BY_LOCATIONS_IDS = @"
SELECT
    [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [ProductID] AS [ID]
    , [PLU]
    , [Name]
    , [DisplayAs]
    --, ISNULL( [IsUnit], 0 ) AS [IsUnit]
    --, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsQualifier]
FROM
    [Product].[Products] WITH(nolock)
WHERE
    [ProductID] IN
    (
        SELECT
            [LP].[ProductID]
        FROM
            [Product].[LocationProducts] AS [LP] WITH(nolock)
                INNER JOIN @Keys AS [T]
                    ON [LP].[LocationID] = [T].[ID]
    )
--ORDER BY
 --   [ProductID] ASC;";

            /// <summary>
            /// Returns all products of one register model, independent of location links and in no
            /// fixed order.
            /// </summary>
            internal const string SELECT_BY_REGISTER_MODEL_ID = @"
SELECT
    [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [ProductID] AS [ID]
    , [PLU]
    , [Name]
    , [DisplayAs]
    --, ISNULL( [IsUnit], 0 ) AS [IsUnit]
    --, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsQualifier]
FROM
    [Product].[Products] WITH(nolock)
WHERE
    [RegisterModelID] = @RegisterModelID ";

            /// <summary>
            /// Selects products by given IDs.
            /// </summary>
            internal const string SELECT_BY_IDS = @"SELECT
    [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [ProductID] AS [ID]
    , [PLU]
    , [Name]
    , [DisplayAs]
    --, ISNULL( [IsUnit], 0 ) AS [IsUnit]
    --, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsQualifier]
FROM
    [Product].[Products] WITH(nolock)
WHERE
    [ProductID] IN
    (
        SELECT [ID] FROM @Keys
    );";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges products.
            /// </summary>
            internal const string MERGE = @"
MERGE INTO
    [Product].[Products] AS [P]
USING 
    @Products AS [T]
ON
    [P].[PLU] = [T].[PLU]
    AND	
    [P].[SubCategoryID] = [T].[SubCategoryID]
    AND
    [P].[RegisterModelID] = [T].[RegisterModelID]
    AND
    [P].[BrandID] = [T].[BrandID]
    AND
    ISNULL( [P].[IsMealSet], 0 ) = ISNULL( [T].[IsMealSet], 0 )
    AND
    ISNULL( [P].[IsModifier], 0 ) = ISNULL( [T].[IsModifier], 0 )
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = @ProcessID
            , [ModifiedOn] = GETUTCDATE()
            , [Name] = CASE WHEN [T].[Name] <> [P].[Name] THEN [T].[Name] ELSE [P].[Name] END,
              [SubCategoryID] = CASE WHEN [T].[SubCategoryID] <> [P].[SubCategoryID] THEN [T].[SubCategoryID] ELSE [P].[SubCategoryID] END
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [SubcategoryID]
        , [RegisterModelID]
        , [BrandID]
        , [PLU]
        , [Name]
        , [DisplayAs]
        --, [IsUnit]
        , [IsMealSet]
        , [IsModifier]
        , [CreatedBy]
    )
    VALUES 
    ( 
        [T].[SubcategoryID]
        , [T].[RegisterModelID]
        , [T].[BrandID]
        , [T].[PLU]
        , UPPER( [T].[Name] )
        , [T].[DisplayAs]
        --, [T].[IsUnit]
        , [T].[IsMealSet]
        , [T].[IsModifier] 
        , @ProcessID
    )
OUTPUT
    [INSERTED].[ProductID]
    , [INSERTED].[PLU]
    , [INSERTED].[SubCategoryID]
    , [INSERTED].[RegisterModelID]
    , [INSERTED].[BrandID];
";

            #endregion

            #region SELECT_PRODUCT_ITEMS

            /// <summary>
            /// Returns the product lines of one transaction, with TransactionProductID as ID and
            /// ProductOrder as Order. Unlike the discount line query, it does not return ParentID.
            /// </summary>
            internal const string SELECT_PRODUCT_ITEMS = @"
SELECT
    [ProductID]
    , [TransactionProductID] AS [ID]
    , [Amount]
    , [Quantity]
    , [Price]
    , [ProductOrder] AS [Order]
    , [IsCorrected]
FROM
    [Transaction].[TransactionProducts] WITH(nolock)
WHERE
    [TransactionID] = @TransactionID;
";

            #endregion
        }
    }
}
