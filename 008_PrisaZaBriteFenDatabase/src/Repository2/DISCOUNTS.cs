/*
 * Reads discounts by location, register model or ID, upserts discount definitions, and lists the
 * discount lines of one transaction. The location reads join Discount.LocationDiscounts to the
 * @Keys location IDs inside an IN subquery, so a discount linked to three listed locations still
 * comes back once. SELECT and SELECT_BY_LOCATIONS_IDS return the same rows and differ only in
 * whether the key column is named DiscountID or ID. Every discount read returns NULL
 * IsTransactionDiscount and IsEmployeeMeal flags as 0.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        /// <summary>
        /// MERGE matches on Name, CategoryID, RegisterModelID, BrandID and the transaction-discount
        /// flag, with NULL treated as 0, so NULL and 0 count as the same discount; IsEmployeeMeal
        /// is not part of the match. A new row stores Name upper-cased and DisplayAs as received.
        /// Matching, however, compares the incoming Name unchanged, so whether 'Coupon' finds a
        /// stored 'COUPON' depends on the column collation. The ModifiedBy self-assignment changes
        /// nothing but puts matched rows into OUTPUT, so the caller gets DiscountIDs for existing
        /// and new discounts alike. SELECT_DISCOUNT_ITEMS returns a NULL ParentID as 0.
        /// </summary>
        internal static class DISCOUNTS
        {
            #region SELECT

            /// <summary>
            /// Selects discounts for given locations.
            /// </summary>
            internal const string SELECT = @"
SELECT
    [DiscountID]
    , [CategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [Name]
    , [DisplayAs]
    , ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
    [Discount].[Discounts] WITH(nolock)
WHERE
    [DiscountID] IN
    (
        SELECT
            [DiscountID]
        FROM
            [Discount].[LocationDiscounts] AS [LP] WITH(nolock)
                INNER JOIN @Keys AS [T]
                    ON [LP].[LocationID] = [T].[ID]
    )
ORDER BY
    [DiscountID] ASC;";

            /// <summary>
            /// Selects discounts for given location IDs.
            /// </summary>
            internal const string SELECT_BY_LOCATIONS_IDS = @"SELECT
    [CategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [DiscountID] AS [ID]
    , [Name]
    , [DisplayAs]
    , ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
    [Discount].[Discounts] WITH(nolock)
WHERE
    [DiscountID] IN
    (
        SELECT
            [DiscountID]
        FROM
            [Discount].[LocationDiscounts] AS [LP] WITH(nolock)
                INNER JOIN @Keys AS [T]
                    ON [LP].[LocationID] = [T].[ID]
    )
ORDER BY
    [DiscountID] ASC;";

            /// <summary>
            /// Returns all discounts defined for one register model, with no regard to location
            /// links; there is no ORDER BY, so row order is not fixed.
            /// </summary>
            internal const string SELECT_BY_REGISTER_MODEL_ID = @"SELECT
    [CategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [DiscountID] AS [ID]
    , [Name]
    , [DisplayAs]
    , ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
    [Discount].[Discounts] WITH(nolock)
WHERE
    [RegisterModelID] = @RegisterModelID";

            /// <summary>
            /// Select discounts by given IDs.
            /// </summary>
            internal const string SELECT_BY_IDS = @"SELECT
    [CategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [DiscountID] AS [ID]
    , [Name]
    , [DisplayAs]
    , ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
    [Discount].[Discounts] WITH(nolock)
WHERE
    [DiscountID] IN
    (
        SELECT [ID] FROM @Keys
    )
ORDER BY
    [DiscountID] ASC;";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges data into discounts.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Discount].[Discounts] AS [D]
USING 
    @Discounts AS [T]
ON
    [D].[Name] = [T].[Name]
    AND	
    [D].[CategoryID] = [T].[CategoryID]
    AND
    [D].[RegisterModelID] = [T].[RegisterModelID]
    AND
    [D].[BrandID] = [T].[BrandID]
    AND
    ISNULL( [D].[IsTransactionDiscount], 0 ) = ISNULL( [T].[IsTransactionDiscount], 0 )
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [D].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [CategoryID]
        , [RegisterModelID]
        , [BrandID]
        , [Name]
        , [DisplayAs]
        , [IsTransactionDiscount]
        , [IsEmployeeMeal]
        , [CreatedBy]
    )
    VALUES 
    ( 
        [T].[CategoryID]
        , [T].[RegisterModelID]
        , [T].[BrandID]
        , UPPER( [T].[Name] )
        , [T].[DisplayAs]
        , [T].[IsTransactionDiscount]
        , [T].[IsEmployeeMeal]
        , @ProcessID
    )
OUTPUT
    [INSERTED].[DiscountID]
    , [INSERTED].[Name]
    , [INSERTED].[CategoryID]
    , [INSERTED].[RegisterModelID]
    , [INSERTED].[BrandID];
";

            #endregion

            #region SELECT_DISCOUNT_ITEMS

            /// <summary>
            /// Selects discount items.
            /// </summary>
            internal const string SELECT_DISCOUNT_ITEMS = @"
SELECT
    [DiscountID]
    , ISNULL( [ParentID], 0 ) AS [ParentID]
    , [TransactionDiscountID] AS [ID]
    , [Amount]
    , [Quantity]
    , [DiscountOrder] AS [Order]
    , [IsCorrected] 
FROM
    [Transaction].[TransactionDiscounts] WITH(nolock)
WHERE
    [TransactionID] = @TransactionID;
";

            #endregion
        }
    }
}
