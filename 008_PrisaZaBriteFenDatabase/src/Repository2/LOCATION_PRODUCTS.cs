/*
 * Reads and adds location-to-product links in Product.LocationProducts. SELECT joins the links to
 * the location IDs in @Keys. INSERT writes an input pair only when no stored row has the same
 * ProductID and LocationID, so repeating a batch adds no rows. Two identical pairs within one
 * @LocationProducts batch are still both written.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class LOCATION_PRODUCTS
        {
            #region SELECT

            /// <summary>
            /// Selects location products.
            /// </summary>
            internal const string SELECT = @"
SELECT
    [LocationID]
    , [ProductID]
FROM
    [Product].[LocationProducts] AS [LP] WITH(nolock)
        INNER JOIN @Keys AS [T]
            ON [LP].[LocationID] = [T].[ID];
";

            #endregion

            #region INSERT

            /// <summary>
            /// Inserts location products.
            /// </summary>
            internal const string INSERT = @"
INSERT INTO
    [Product].[LocationProducts]
    (
        [ProductID]
        , [LocationID]
        , [CreatedBy]
    )
SELECT
    [T].[ProductID]
    , [T].[LocationID]
    , @ProcessID
FROM
    @LocationProducts AS [T]
        LEFT JOIN
            [Product].[LocationProducts] AS [LP] WITH(nolock)
                ON [LP].[ProductID] = [T].[ProductID]
                    AND
                    [LP].[LocationID] = [T].[LocationID]
WHERE
    [LP].[LocationProductID] IS NULL;
";

            #endregion
        }
    }
}
