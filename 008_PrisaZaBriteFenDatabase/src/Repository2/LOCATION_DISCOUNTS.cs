/*
 * Reads and adds links between locations and discounts. SELECT returns every stored pair for the
 * location IDs in @Keys, once per matching key row. INSERT adds only pairs not yet stored, using a
 * LEFT JOIN in which a NULL LocationDiscountID marks a missing pair. The check covers stored rows
 * only, so a pair repeated inside @LocationDiscounts is inserted twice.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class LOCATION_DISCOUNTS
        {
            #region SELECT

            /// <summary>
            /// Selects location discounts.
            /// </summary>
            internal const string SELECT = @"SELECT
    [LocationID]
    , [DiscountID]
FROM
    [Discount].[LocationDiscounts] AS [LD] WITH(nolock)
        INNER JOIN @Keys AS [T]
            ON [LD].[LocationID] = [T].[ID];
--WHERE
--	[LocationID] IN
--	(
--		SELECT [ID] FROM @Keys
--	)";

            #endregion

            #region INSERT

            /// <summary>
            /// Inserts location discounts.
            /// </summary>
            internal const string INSERT = @"INSERT INTO
    [Discount].[LocationDiscounts]
    (
        [DiscountID]
        , [LocationID]
        , [CreatedBy]
    )
SELECT
    [T].[DiscountID]
    , [T].[LocationID]
    , @ProcessID
FROM
    @LocationDiscounts AS [T]
        LEFT JOIN
            [Discount].[LocationDiscounts] AS [LD] WITH(nolock)
                ON [LD].[DiscountID] = [T].[DiscountID]
                    AND
                    [LD].[LocationID] = [T].[LocationID]
WHERE
    [LD].[LocationDiscountID] IS NULL;";

            #endregion
        }
    }
}
