/*
 * Stores parsed sales in the Transaction schema: headers, product, discount, tax, payment and
 * action lines, receipts, properties and table transfers. MERGE upserts headers and returns each
 * TransactionID with an IsNew bit, and the READ queries find the IDs of stored transactions; every
 * child statement is keyed by TransactionID together with BusinessDayKey. Child inserts never
 * check for existing rows, so writing lines again duplicates them unless the matching DELETE ran
 * first for the same @Keys. Each TYPE update changes TypeID in one table only.
 * UPDATE_RECEIPTS_AS_INITIAL prepends a header line and CR LF on every run, so two runs add two
 * headers.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        /// <summary>
        /// MERGE matches headers on business day, location, register, unique key, type and number.
        /// A match overwrites employee, manager, flags, amounts, links and VideoDateTime but keeps
        /// Date and the time keys. Both a match and an insert set AlertStatus to 0, while
        /// QUALIFY_ALERT_PROCESS sets it to NULL. OUTPUT returns TypeID as TransactionType, plus an
        /// IsNew bit that is 1 only for inserts. READ matches on business day, location, unique key
        /// and number but not register or type, so one input row can return several transactions.
        /// SELECT_MATCHING_INITIAL_SALES uses the full key except type and keeps only TypeID 21.
        /// </summary>
        internal static class TRANSACTIONS
        {
            #region MERGE

            /// <summary>
            /// Merges transactions.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Transaction].[Transactions] AS [T]
USING
    @Transactions AS [X]
ON
    [T].[BusinessDayKey] = [X].[BusinessDayKey]
    AND
    [T].[LocationID] = [X].[LocationID]
    AND
    [T].[RegisterID] = [X].[RegisterID]
    AND
    [T].[UniqueKey] = [X].[UniqueKey]
    AND
    [T].[TypeID] = [X].[TypeID]
    AND
    [T].[Number] = [X].[Number]
WHEN MATCHED THEN
    UPDATE
        SET
           [EmployeeID] = [X].[EmployeeID]
            , [ManagerID] = [X].[ManagerID]
            , [IsVoid] = [X].[IsVoid]
            , [IsRefund] = [X].[IsRefund]
            , [IsCorrected] = [X].[IsCorrected]
            , [IsCustomerSale] = [X].[IsCustomerSale]
            , [IsSuspiciousSystem] = [X].[IsSuspiciousSystem]
            , [SuspiciousFactor] = [X].[SuspiciousFactor]
            , [Gross] = [X].[Gross]
            , [Net] = [X].[Net]
            , [Tax] = [X].[Tax]
            , [Discount] = [X].[Discount]
            , [EmployeeMealCount] = [X].[EmployeeMealCount]
            , [EmployeeMealValue] = [X].[EmployeeMealValue]
            , [CorrectedProductsValue] = [X].[CorrectedProductsValue]
            , [OriginalID] = [X].[OriginalID]
            , [ParentTransactionID] = [X].[ParentTransactionID]
            , [VideoDateTime] = [X].[VideoDateTime]
            , [TableID] = [X].[TableID]
            , [TransactionSplitID] = [X].[TransactionSplitID]
            , [AlertStatus] = 0
            , [ModifiedBy] = @ProcessID
            , [ModifiedOn] = GETUTCDATE()
WHEN NOT MATCHED THEN
    INSERT
    (
        [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [ManagerID]
        , [TypeID]
        , [Date]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [Number]
        , [IsVoid]
        , [IsRefund]
        , [IsCorrected]
        , [IsCustomerSale]
        , [IsSuspiciousSystem]
        , [SuspiciousFactor]
        , [Gross]
        , [Net]
        , [Tax]
        , [Discount]
        , [EmployeeMealCount]
        , [EmployeeMealValue]
        , [CorrectedProductsValue]
        , [UniqueKey]
        , [OriginalID]
        , [ParentTransactionID]
        , [VideoDateTime]
        , [TableID]
        , [TransactionSplitID]
        , [AlertStatus]
        , [CreatedBy]
    )
    VALUES
    (
        [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [ManagerID]
        , [TypeID]
        , [Date]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [Number]
        , [IsVoid]
        , [IsRefund]
        , [IsCorrected]
        , [IsCustomerSale]
        , [IsSuspiciousSystem]
        , [SuspiciousFactor]
        , [Gross]
        , [Net]
        , [Tax]
        , [Discount]
        , [EmployeeMealCount]
        , [EmployeeMealValue]
        , [CorrectedProductsValue]
        , [UniqueKey]
        , [OriginalID]
        , [ParentTransactionID]
        , [VideoDateTime]
        , [TableID]
        , [TransactionSplitID]
        , 0
        , @ProcessID
    )
OUTPUT
    [INSERTED].[TransactionID]
    , [INSERTED].[BusinessDayKey]
    , [INSERTED].[BusinessTimeKey]
    , [INSERTED].[BusinessTimeExtKey]
    , [INSERTED].[LocationID]
    , [INSERTED].[RegisterID]
    , [INSERTED].[UniqueKey]
    , [INSERTED].[TypeID] AS [TransactionType]
--    , CAST([INSERTED].[Number] AS varchar(50)) AS [Number]
    , [INSERTED].[Number]
    , CAST( (
        CASE
            WHEN $ACTION = 'INSERT' THEN 1
            WHEN $ACTION = 'UPDATE' THEN 0
            ELSE 0
        END
    ) AS bit ) AS [IsNew];";

            #endregion

            #region READ

            /// <summary>
            /// Reads transaction IDs.
            /// </summary>
            internal const string READ = @"
SELECT
    [T].[TransactionID]
    , [T].[BusinessDayKey]
    , [T].[LocationID]
    , [T].[RegisterID]
    , [T].[UniqueKey]
    --, [T].[TypeID]
FROM
    [Transaction].[Transactions] AS [T] WITH(nolock)
        INNER JOIN
            @Transactions AS [X]
                ON
                    [T].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [T].[LocationID] = [X].[LocationID]
                    --AND
                    --[T].[RegisterID] = [X].[RegisterID]
                    AND
                    [T].[UniqueKey] = [X].[UniqueKey]
                    --AND
                    --[T].[TypeID] = [X].[TypeID]
                    AND
                    [T].[Number] = [X].[Number];";

            internal const string READ_ONE = @"
SELECT TOP( 1 )
    [TransactionID] AS [ID]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [Date]
    , [Gross]
    , [Net]
    , [Number]
    , [TypeID]
FROM
    [Transaction].[Transactions] WITH(nolock)
WHERE
    [BusinessDayKey] = @BusinessDayKey
    AND
    [LocationID] = @LocationID
    AND
	(@OriginalID IS NULL OR [OriginalID] = @OriginalID) 
    AND
	(@Number IS NULL OR [Number] = @Number)
	AND
	(@TransactionDate IS NULL OR [Date] = @TransactionDate)
    AND
    (@RegisterID IS NULL OR [RegisterID] = @RegisterID)
    AND
    (@TypeID IS NULL OR [TypeID] = @TypeID)
";

            internal const string READ_IDS = @"
                SELECT
                    [T].[TransactionID],
                    [T].[BusinessDayKey]
                FROM
                    [Transaction].[Transactions] AS [T] WITH(nolock)
                INNER JOIN
                    @TransactionUpdate AS [X]
                ON
	                [T].[BusinessDayKey] = [X].[BusinessDayKey]
	                AND
	                [T].[LocationID] = [X].[LocationID]
                    AND
                    ([X].[RegisterID] IS NULL OR [T].[RegisterID] = [X].[RegisterID])
                    AND
                    ([X].[Number] IS NULL OR [T].[Number] = [X].[Number])
                    AND
                    ([X].[Date] IS NULL OR [T].[Date] = [X].[Date])
                    AND
                    ([X].[OriginalID] IS NULL OR [T].[OriginalID] = [X].[OriginalID])
                    AND
                    ([X].[TypeID] IS NULL OR [T].[TypeID] = [X].[TypeID])
                WHERE [T].[Date] < [X].[UpperDateLimitForTransactionOrigin]
                ;";
            
            internal const string ALOHA_SELECT = @"
    ; WITH T AS (
    SELECT T.TransactionID AS ID
        , T.BusinessDayKey
        , T.BusinessTimeKey
        , T.BusinessTimeExtKey
        , T.LocationID
        , T.RegisterID
        , T.EmployeeID
        , T.Date
        , T.UniqueKey
        , T.Gross
        , T.Net
        , T.Number
        , T.TypeID
        , TR.Body
        , TR.Comment
        , TB.TableID
        , TB.[Name] AS TabName
        , TB.[Number] AS TabNumber
        , TB.Identification
        , TB.ControllerID AS TabControllerID
        , ROW_NUMBER() OVER (PARTITION BY T.BusinessDayKey, T.LocationID, T.Number ORDER BY [Date] DESC) AS RN
    FROM [Transaction].[Transactions] T
    INNER JOIN @TransactionIdentifications TI ON T.BusinessDayKey = TI.BusinessDayKey AND T.LocationID = TI.LocationID AND T.Number = TI.Number
    LEFT JOIN [Transaction].[TransactionReceipts] TR ON T.BusinessDayKey = TR.BusinessDayKey AND T.TransactionID = TR.TransactionID
    LEFT JOIN [EZ360Objects].[TableService].[Tables] TB ON T.TableID = TB.TableID
    WHERE T.TypeID = 1
)
SELECT 
        T.ID
        , T.BusinessDayKey
        , T.BusinessTimeKey
        , T.BusinessTimeExtKey
        , T.Date
        , T.UniqueKey
        , T.Gross
        , T.Net
        , T.Number
        , T.TypeID AS Type
        , T.Body
        , T.Comment
        , T.LocationID AS ID
        , T.RegisterID AS ID
        , T.EmployeeID AS ID
        , T.TableID AS ID
        , T.TabName AS [Name]
        , T.TabNumber AS [Number]
        , T.Identification
        , T.TabControllerID AS ID
FROM T WHERE RN = 1";

            /// <summary>
            /// The counterpart of the query above for one identification. ORDER BY Date ascending
            /// with TOP (1) returns the earliest TypeID 1 transaction for the day, location and
            /// number, with Date renamed TransactionDate. No receipt or table data is joined, and
            /// no match gives an empty result.
            /// </summary>
            internal const string ALOHA_SELECT_ORIGINAL = @"SELECT TOP(1) 
    T.TransactionID AS ID
    , T.BusinessDayKey
    , T.BusinessTimeKey
    , T.BusinessTimeExtKey
    , T.LocationID
    , T.RegisterID
    , T.EmployeeID
    , T.Date AS TransactionDate
    , T.UniqueKey
    , T.Gross
    , T.Net
    , T.Number
    , T.TypeID
   FROM [Transaction].[Transactions] T
WHERE T.BusinessDayKey = @BusinessDayKey AND T.LocationID = @LocationID AND Number = @Number AND TypeID = 1
ORDER BY [Date]
";

            /// <summary>
            /// Reads initial sale IDs.
            /// </summary>
            internal const string SELECT_MATCHING_INITIAL_SALES = @"
SELECT
    [T].[TransactionID]
    , [T].[BusinessDayKey]
    , [T].[LocationID]
    , [T].[RegisterID]
    , [T].[UniqueKey]
    , [T].[Number]
FROM
    [Transaction].[Transactions] AS [T] WITH(nolock)
        INNER JOIN
            @Transactions AS [X]
                ON
	                [T].[BusinessDayKey] = [X].[BusinessDayKey]
	                AND
	                [T].[LocationID] = [X].[LocationID]
                    AND
                    [T].[RegisterID] = [X].[RegisterID]
                    AND
                    [T].[UniqueKey] = [X].[UniqueKey]
                    AND
                    [T].[Number] = [X].[Number]
WHERE [T].[TypeID] = 21;";

            #endregion

            #region UPDATE TRANSACTION TRANSACTIONS TYPE

            /// <summary>
            /// Update type for transactions.
            /// </summary>
            internal const string UPDATE_TRANSACTION_TRANSACTIONS_TYPE = @"
            UPDATE [Transaction].[Transactions]
            SET
	            [TypeID] = @TypeID
	            , [ModifiedBy] = @ProcessID
	            , [ModifiedOn] = GETUTCDATE()
            FROM 
                [Transaction].[Transactions] AS [T] WITH(nolock)
            INNER JOIN
			    @Transactions AS [X]
                ON [X].[BusinessDayKey] = [T].[BusinessDayKey]
		        AND [X].[ID] = [T].[TransactionID];";

            #endregion

            internal const string UPDATE_TRANSACTION_ACTIONS_TYPE = @"
            UPDATE [Transaction].[TransactionActions]
            SET
	            [TypeID] = @TypeID
	            , [ModifiedBy] = @ProcessID
	            , [ModifiedOn] = GETUTCDATE()
            FROM 
                [Transaction].[TransactionActions] AS [T] WITH(nolock)
            INNER JOIN
			    @Transactions AS [X]
                ON [X].[BusinessDayKey] = [T].[BusinessDayKey]
		        AND [X].[ID] = [T].[TransactionID];";

            /// <summary>
            /// Update type for transactions discounts.
            /// </summary>
            internal const string UPDATE_TRANSACTION_DISCOUNTS_TYPE = @"
            UPDATE [Transaction].[TransactionDiscounts]
            SET
	            [TypeID] = @TypeID
	            , [ModifiedBy] = @ProcessID
	            , [ModifiedOn] = GETUTCDATE()
            FROM 
                [Transaction].[TransactionDiscounts] AS [T] WITH(nolock)
            INNER JOIN
			    @Transactions AS [X]
                ON [X].[BusinessDayKey] = [T].[BusinessDayKey]
		        AND [X].[ID] = [T].[TransactionID];";

            /// <summary>
            /// Update type for transactions payments.
            /// </summary>
            internal const string UPDATE_TRANSACTION_PAYMENTS_TYPE = @"
            UPDATE [Transaction].[TransactionPayments]
            SET
	            [TypeID] = @TypeID
	            , [ModifiedBy] = @ProcessID
	            , [ModifiedOn] = GETUTCDATE()
            FROM 
                [Transaction].[TransactionPayments] AS [T] WITH(nolock)
            INNER JOIN
			    @Transactions AS [X]
                ON [X].[BusinessDayKey] = [T].[BusinessDayKey]
		        AND [X].[ID] = [T].[TransactionID];";

            /// <summary>
            /// Update type for transactions products.
            /// </summary>
            internal const string UPDATE_TRANSACTION_PRODUCTS_TYPE = @"
            UPDATE [Transaction].[TransactionProducts]
            SET
	            [TypeID] = @TypeID
	            , [ModifiedBy] = @ProcessID
	            , [ModifiedOn] = GETUTCDATE()
            FROM 
                [Transaction].[TransactionProducts] AS [T] WITH(nolock)
            INNER JOIN
			    @Transactions AS [X]
                ON [X].[BusinessDayKey] = [T].[BusinessDayKey]
		        AND [X].[ID] = [T].[TransactionID];";

            /// <summary>
            /// Update type for transactions taxes.
            /// </summary>
            internal const string UPDATE_TRANSACTION_TAXES_TYPE = @"
            UPDATE [Transaction].[TransactionTaxes]
            SET
	            [TypeID] = @TypeID
	            , [ModifiedBy] = @ProcessID
	            , [ModifiedOn] = GETUTCDATE()
            FROM 
                [Transaction].[TransactionTaxes] AS [T] WITH(nolock)
            INNER JOIN
			    @Transactions AS [X]
                ON [X].[BusinessDayKey] = [T].[BusinessDayKey]
		        AND [X].[ID] = [T].[TransactionID];";

            #region INSERT PRODUCTS

            /// <summary>
            /// Inserts multiple sale items.
            /// </summary>
            internal const string INSERT_PRODUCTS = @"INSERT INTO
    [Transaction].[TransactionProducts]
    (
        [TransactionID]
        , [ProductID]
        , [Amount]
        , [Price]
        , [Quantity]
        , [ProductOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
    )
OUTPUT
    [INSERTED].[TransactionProductID]
    , [INSERTED].[TransactionID]
    , [INSERTED].[ProductID]
    , [INSERTED].[ProductOrder]
    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]
SELECT
    [TransactionID]
    , [ProductID]
    , [Amount]
    , [Price]
    , [Quantity]
    , [ProductOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , NULL
FROM
    @TransactionProducts;";

            internal const string INSERT_PRODUCTS_CACHE = @"EXEC [ParserCache].[InsertProducts] @TransactionProducts;";

            #endregion

            #region INSERT DELETED PRODUCTS

            /// <summary>
            /// Inserts multiple sale items.
            /// </summary>
            internal const string INSERT_DELETED_PRODUCTS = @"INSERT INTO
    [Transaction].[TransactionProducts]
    (
        [TransactionID]
        , [ProductID]
        , [Amount]
        , [Price]
        , [Quantity]
        , [ProductOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
        , [CorrectionTypeID]
    )
OUTPUT
    [INSERTED].[TransactionProductID]
    , [INSERTED].[TransactionID]
    , [INSERTED].[ProductID]
    , [INSERTED].[ProductOrder]
    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]
SELECT
    [TransactionID]
    , [ProductID]
    , [Amount]
    , [Price]
    , [Quantity]
    , [ProductOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , 1
    , [CorrectionTypeID]
FROM
    @TransactionProducts;";

            internal const string INSERT_DELETED_PRODUCTS_CACHE = @"EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;";

            #endregion

            #region DELETE PRODUCTS

            private const string OLD_DELETE_PRODUCTS = @"IF EXISTS
(
    SELECT 1
    FROM
        [Transaction].[TransactionProducts] AS [P] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [P].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [P].[TransactionID] = [X].[ID]
)
BEGIN
    DELETE FROM
        [Transaction].[TransactionProducts]
    FROM
        [Transaction].[TransactionProducts] AS [P] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [P].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [P].[TransactionID] = [X].[ID];
END;";

            /// <summary>
            /// Deletes product items for given trnsactions.
            /// </summary>
            internal const string DELETE_PRODUCTS = @"DELETE FROM
    [Transaction].[TransactionProducts]
FROM
    [Transaction].[TransactionProducts] AS [P] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [P].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [P].[TransactionID] = [X].[ID];";

            /// <summary>
            /// Deletes only the ordinary product lines of the keyed transactions, those with
            /// IsCorrected NULL or 0; ISNULL makes the NULL that INSERT_PRODUCTS writes count as 0.
            /// DELETE_PRODUCTS above removes both kinds at once. For example, a transaction with
            /// three ordinary lines and one line written with IsCorrected 1 keeps only that one
            /// line after this runs, so ordinary lines can be rewritten without losing corrected
            /// ones.
            /// </summary>
            internal const string DELETE_NORMAL_PRODUCTS = @"DELETE TP
    FROM [Transaction].[TransactionProducts] TP WITH(NOLOCK)
    INNER JOIN @Keys X ON TP.BusinessDayKey = X.BusinessDayKey AND TP.TransactionID = X.ID
    WHERE ISNULL(TP.IsCorrected, 0) = 0";

            /// <summary>
            /// Mirror of DELETE_NORMAL_PRODUCTS: it removes only lines with IsCorrected 1, so
            /// corrected lines can be rewritten through INSERT_DELETED_PRODUCTS while ordinary
            /// lines stay.
            /// </summary>
            internal const string DELETE_DELETED_PRODUCTS = @"DELETE TP
    FROM [Transaction].[TransactionProducts] TP WITH(NOLOCK)
    INNER JOIN @Keys X ON TP.BusinessDayKey = X.BusinessDayKey AND TP.TransactionID = X.ID
    WHERE ISNULL(TP.IsCorrected, 0) = 1";

            #endregion

            #region INSERT DEFINITIONS

            internal const string INSERT_DEFINITIONS = @"EXEC [ParserCache].[InsertDefinitions] @TransactionDefinitions;";

            #endregion

            #region UPDATE DEFINITIONS

            internal const string UPDATE_DEFINITIONS = @"EXEC [ParserCache].[ReleaseDefinitions] @ProcessID, @Keys;";

            #endregion

            #region INSERT DISCOUNTS

            /// <summary>
            /// Inserts multiple discounts.
            /// </summary>
            internal const string INSERT_DISCOUNTS = @"INSERT INTO
    [Transaction].[TransactionDiscounts]
    (
        [TransactionID]
        , [DiscountID]
        , [Amount]
        , [Quantity]
        , [DiscountOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
    )
SELECT
    [TransactionID]
    , [DiscountID]
    , [Amount]
    , [Quantity]
    , [DiscountOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , NULL
FROM
    @TransactionDiscounts;";

            internal const string INSERT_DISCOUNTS_CACHE = @"EXEC [ParserCache].[InsertDiscounts] @TransactionDiscounts;";

            #endregion

            #region INSERT DELETED DISCOUNTS

            /// <summary>
            /// Inserts multiple discounts.
            /// </summary>
            internal const string INSERT_DELETED_DISCOUNTS = @"INSERT INTO
    [Transaction].[TransactionDiscounts]
    (
        [TransactionID]
        , [DiscountID]
        , [Amount]
        , [Quantity]
        , [DiscountOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
    )
SELECT
    [TransactionID]
    , [DiscountID]
    , [Amount]
    , [Quantity]
    , [DiscountOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , 1
FROM
    @TransactionDiscounts;";

            /// <summary>
            /// INSERT_DELETED_DISCOUNTS differs from INSERT_DISCOUNTS only in writing IsCorrected
            /// 1; discounts have no CorrectionTypeID column here. This constant passes the same
            /// table to ParserCache.InsertDeletedDiscounts.
            /// </summary>
            internal const string INSERT_DELETED_DISCOUNTS_CACHE = @"EXEC [ParserCache].[InsertDeletedDiscounts] @TransactionDiscounts;";

            #endregion

            #region DELETE DISCOUNTS

            private const string OLD_DELETE_DISCOUNTS = @"IF EXISTS
(
    SELECT 1
    FROM
        [Transaction].[TransactionDiscounts] AS [D] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [D].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [D].[TransactionID] = [X].[ID]
)
BEGIN
    DELETE FROM
        [Transaction].[TransactionDiscounts]
    FROM
        [Transaction].[TransactionDiscounts] AS [D] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [D].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [D].[TransactionID] = [X].[ID];
END;";

            /// <summary>
            /// Deletes discount items for given trnsactions.
            /// </summary>
            internal const string DELETE_DISCOUNTS = @"DELETE FROM
    [Transaction].[TransactionDiscounts]
FROM
    [Transaction].[TransactionDiscounts] AS [D] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [D].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [D].[TransactionID] = [X].[ID];";

            internal const string DELETE_NORMAL_DISCOUNTS = @"DELETE TD
    FROM [Transaction].[TransactionDiscounts] TD WITH(NOLOCK)
    INNER JOIN @Keys X ON TD.BusinessDayKey = X.BusinessDayKey AND TD.TransactionID = X.ID
    WHERE ISNULL(TD.IsCorrected, 0) = 0";

            /// <summary>
            /// Deletes only discount lines with IsCorrected 1. The tax lines inserted next carry no
            /// IsCorrected flag, so DELETE_TAXES is their only delete, and it removes every tax
            /// line of the keyed transactions.
            /// </summary>
            internal const string DELETE_DELETED_DISCOUNTS = @"DELETE TD
    FROM [Transaction].[TransactionDiscounts] TD WITH(NOLOCK)
    INNER JOIN @Keys X ON TD.BusinessDayKey = X.BusinessDayKey AND TD.TransactionID = X.ID
    WHERE ISNULL(TD.IsCorrected, 0) = 1";
            #endregion

            #region INSERT TAXES

            /// <summary>
            /// Inserts multiple taxes.
            /// </summary>
            internal const string INSERT_TAXES = @"INSERT INTO
    [Transaction].[TransactionTaxes]
    (
        [TransactionID]
        , [TaxID]
        , [Amount]
        , [TaxOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
    )
SELECT
    [TransactionID]
    , [TaxID]
    , [Amount]
    , [TaxOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
FROM
    @TransactionTaxes";

            #endregion

            #region DELETE TAXES

            private const string OLD_DELETE_TAXES = @"IF EXISTS
(
    SELECT 1
    FROM
        [Transaction].[TransactionTaxes] AS [T] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [T].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [T].[TransactionID] = [X].[ID]
)
BEGIN
    DELETE FROM
        [Transaction].[TransactionTaxes]
    FROM
        [Transaction].[TransactionTaxes] AS [T] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [T].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [T].[TransactionID] = [X].[ID];
END;";

            /// <summary>
            /// Deletes tax items for given trnsactions.
            /// </summary>
            internal const string DELETE_TAXES = @"DELETE FROM
    [Transaction].[TransactionTaxes]
FROM
    [Transaction].[TransactionTaxes] AS [T] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [T].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [T].[TransactionID] = [X].[ID];";

            #endregion

            #region SELECT PAYMENTS

            /// <summary>
            /// Returns the payment lines of one transaction with their payment type and category.
            /// The LEFT JOINs keep a line whose PaymentID has no Payments row (its type and
            /// category columns are NULL) and a type whose category is missing. ID, Name and
            /// DisplayAs each appear twice, once for the payment type and once for the category, so
            /// those columns are told apart by position. TypeID and PaymentOrder are renamed Type
            /// and Order.
            /// </summary>
            internal const string SELECT_PAYMENTS_FOR_TRANSACTION = @"SELECT TP.BusinessDayKey
            , TP.TransactionID
            , TP.Amount
            , TP.Change
            , TP.PaymentOrder AS [Order]
            , TP.TypeID AS [Type]
            , TP.IsCorrected
            , TP.Tip
            , P.PaymentID AS ID
            , P.PaymentCategoryID
            , P.Name
            , P.DisplayAs
            , C.PaymentCategoryID AS ID
            , C.[Name]
            , C.DisplayAs
            , C.IsCash
            , C.IsCreditCard
    FROM [Transaction].[TransactionPayments] TP
    LEFT JOIN [Transaction].[Payments] P ON TP.PaymentID = P.PaymentID
    LEFT JOIN [Payment].[Categories] C ON P.PaymentCategoryID = C.PaymentCategoryID
    WHERE BusinessDayKey = @BusinessDayKey AND TransactionID = @TransactionID";

            #endregion
            #region INSERT PAYMENTS

            /// <summary>
            /// Inserts multiple payments.
            /// </summary>
            internal const string INSERT_PAYMENTS = @"INSERT INTO
    [Transaction].[TransactionPayments]
    (
        [TransactionID]
        , [PaymentID]
        , [Amount]
        , [PaymentOrder]
        , [Change]
        , [Tip]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [IsCorrected]
    )
SELECT
    [TransactionID]
    , [PaymentID]
    , [Amount]
    , [PaymentOrder]
    , [Change]
    , [Tip]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , NULL
FROM
    @TransactionPayments";

            #endregion

            #region INSERT DELETED PAYMENTS

            /// <summary>
            /// Inserts multiple payments.
            /// </summary>
            internal const string INSERT_DELETED_PAYMENTS = @"INSERT INTO
    [Transaction].[TransactionPayments]
    (
        [TransactionID]
        , [PaymentID]
        , [Amount]
        , [PaymentOrder]
        , [Change]
        , [Tip]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [IsCorrected]
    )
SELECT
    [TransactionID]
    , [PaymentID]
    , [Amount]
    , [PaymentOrder]
    , [Change]
    , [Tip]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , 1
FROM
    @TransactionPayments";

            #endregion

            #region DELETE PAYMENTS

            private const string OLD_DELETE_PAYMENTS = @"IF EXISTS
(
    SELECT 1
    FROM
        [Transaction].[TransactionPayments] AS [P] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [P].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [P].[TransactionID] = [X].[ID]
)
BEGIN
    DELETE FROM
        [Transaction].[TransactionPayments]
    FROM
        [Transaction].[TransactionPayments] AS [P] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [P].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [P].[TransactionID] = [X].[ID];
END;";

            /// <summary>
            /// Deletes payment items for given trnsactions.
            /// </summary>
            internal const string DELETE_PAYMENTS = @"DELETE FROM
    [Transaction].[TransactionPayments]
FROM
    [Transaction].[TransactionPayments] AS [P] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [P].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [P].[TransactionID] = [X].[ID];";

            /// <summary>
            /// Deletes ordinary payment lines (IsCorrected NULL or 0) for the keyed transactions.
            /// INSERT_PAYMENTS writes NULL and INSERT_DELETED_PAYMENTS writes 1 in that column, so
            /// this removes what the first wrote and leaves what the second wrote; DELETE_PAYMENTS
            /// removes both.
            /// </summary>
            internal const string DELETE_NORMAL_PAYMENTS = @"DELETE TP
    FROM [Transaction].[TransactionPayments] TP WITH(NOLOCK)
    INNER JOIN @Keys X ON TP.BusinessDayKey = X.BusinessDayKey AND TP.TransactionID = X.ID
    WHERE ISNULL(TP.IsCorrected, 0) = 0";

            /// <summary>
            /// Deletes only payment lines with IsCorrected 1, leaving ordinary lines in place.
            /// </summary>
            internal const string DELETE_DELETED_PAYMENTS = @"DELETE TP
    FROM [Transaction].[TransactionPayments] TP WITH(NOLOCK)
    INNER JOIN @Keys X ON TP.BusinessDayKey = X.BusinessDayKey AND TP.TransactionID = X.ID
    WHERE ISNULL(TP.IsCorrected, 0) = 1";
            #endregion

            #region UPDATE RECEIPTS AS INITIAL

            /// <summary>
            /// Updates receipt as initial.
            /// </summary>
            internal const string UPDATE_RECEIPTS_AS_INITIAL = @"IF EXISTS
(
	SELECT 1
	FROM
		[Transaction].[TransactionReceipts] AS [TR] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[TR].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[TR].[TransactionID] = [X].[ID]
)
BEGIN
    DECLARE @newLine nvarchar(10) = CHAR(13) + CHAR(10)
    , @headerLine nvarchar(100) = '---------------- INITIAL ---------------'
UPDATE [TR] 
    SET [TR].[Body] = @headerLine + @newLine + [TR].[Body]
FROM [Transaction].[TransactionReceipts]  AS [TR] WITH(nolock)
        INNER JOIN 
				@Keys AS [X]
					ON
						[TR].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[TR].[TransactionID] = [X].[ID]
WHERE [TR].[TransactionID] = [X].[ID]
END;";
            #endregion

            #region MERGE RECEIPTS

            /// <summary>
            /// Updates receipt.
            /// </summary>
            internal const string MERGE_RECEIPTS = @"MERGE INTO
    [Transaction].[TransactionReceipts] AS [TR]
USING
    @Receipts AS [R]
ON
    [TR].[BusinessDayKey] = [R].[BusinessDayKey]
    AND
    [TR].[TransactionID] = [R].[TransactionID]
WHEN MATCHED THEN
    UPDATE
        SET
            [Body] = [R].[Body]
            , [ModifiedOn] = GETDATE()
            , [ModifiedBy] = @ProcessID
            , [BusinessDayKey] = [R].[BusinessDayKey]
            , [BusinessTimeKey] = [R].[BusinessTimeKey]
            , [Comment] = [R].[Comment]
WHEN NOT MATCHED THEN
    INSERT
    (
        [TransactionID]
        , [Body]
        , [CreatedBy]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [Comment]
    )
    VALUES
    (
        [TransactionID]
        , [Body]
        , @ProcessID
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [Comment]
    );";

            #endregion

            #region INSERT ACTIONS

            /// <summary>
            /// Inserts multiple actions.
            /// </summary>
            internal const string INSERT_ACTIONS = @"INSERT INTO
    [Transaction].[TransactionActions]
    (
        [TransactionID]
        , [ActionID]
        , [EmployeeID]
        , [RegisterID]
        , [LocationID]
        , [TypeID]
        , [Count]
        , [Order]
        , [Description]        
        , [Value]
        , [ValueID]
        , [Duration]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [ActionDateTime]
        , [VideoDateTime]
        , [CreatedBy]
    )
SELECT
    [TransactionID]
    , [ActionID]
    , [EmployeeID]
    , [RegisterID]
    , [LocationID]
    , [TypeID]
    , [Count]
    , [Order]
    , [Description]     
    , [Value]
    , [ValueID]
    , [Duration]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , [ActionDateTime]
    , [VideoDateTime]
    , @ProcessID
FROM
    @TransactionActions;";

            #endregion

            #region DELETE ACTIONS

            private const string OLD_DELETE_ACTIONS = @"IF EXISTS
(
    SELECT 1
    FROM
        [Transaction].[TransactionActions] AS [A] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [A].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [A].[TransactionID] = [X].[ID]
)
BEGIN
    DELETE FROM
        [Transaction].[TransactionActions]
    FROM
        [Transaction].[TransactionActions] AS [A] WITH(nolock)
            INNER JOIN 
                @Keys AS [X]
                    ON
                        [A].[BusinessDayKey] = [X].[BusinessDayKey]
                        AND
                        [A].[TransactionID] = [X].[ID];
END;";

            /// <summary>
            /// Deletes action items for given trnsactions.
            /// </summary>
            internal const string DELETE_ACTIONS = @"DELETE FROM
    [Transaction].[TransactionActions]
FROM
    [Transaction].[TransactionActions] AS [A] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [A].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [A].[TransactionID] = [X].[ID];";

            #endregion

            #region INSERT_TRANSACTION_PROPERTIES

            internal const string INSERT_TRANSACTION_PROPERTIES = @"MERGE INTO
                [Transaction].[TransactionProperties] AS [TP]
            USING
                @TransactionProperties AS [P]
            ON
                [TP].[BusinessDayKey] = [P].[BusinessDayKey]
            AND
                [TP].[TransactionID] = [P].[TransactionID]
            WHEN MATCHED THEN
                UPDATE
                        SET
                            [TransactionID] = [P].[TransactionID]
                            , [BusinessDayKey] = [P].[BusinessDayKey]
                            , [BusinessTimeKey] = [P].[BusinessTimeKey]
                            , [BusinessTimeExtKey] = [P].[BusinessTimeExtKey]
                            , [CanceledOrVoidedItemsQuantity] = [P].[CanceledOrVoidedItemsQuantity]
                            , [CanceledOrVoidedItemsAmount] = [P].[CanceledOrVoidedItemsAmount]
                            , [CanceledItemsQuantity] = [P].[CanceledItemsQuantity]
                            , [CanceledItemsAmount] = [P].[CanceledItemsAmount]
                            , [VoidedItemsQuantity] = [P].[VoidedItemsQuantity]
                            , [VoidedItemsAmount] = [P].[VoidedItemsAmount]
                            , [CorrectedDiscountsQuantity] = [P].[CorrectedDiscountsQuantity]
                            , [CorrectedDiscountsAmount] = [P].[CorrectedDiscountsAmount]
                            , [ManualSaleQuantity] = [P].[ManualSaleQuantity]
                            , [ManualSaleAmount] = [P].[ManualSaleAmount]
                            , [ReopensCount] = [P].[ReopensCount]
                            , [Duration] = [P].[Duration]
                            , [ModifiedOn] = GETUTCDATE()
                            , [ModifiedBy] = @ProcessID
                            , [IsPrePaid] = [P].[IsPrePaid]
                            , [IsPaidOut] = [P].[IsPaidOut]
            WHEN NOT MATCHED THEN
                INSERT
                (
                [TransactionID]
                , [BusinessDayKey]
                , [BusinessTimeKey]
                , [BusinessTimeExtKey]
                , [CanceledOrVoidedItemsQuantity]
                , [CanceledOrVoidedItemsAmount]
                , [CanceledItemsQuantity]
                , [CanceledItemsAmount]
                , [VoidedItemsQuantity]
                , [VoidedItemsAmount]
                , [CorrectedDiscountsQuantity]
                , [CorrectedDiscountsAmount]
                , [ManualSaleQuantity]
                , [ManualSaleAmount]
                , [ReopensCount]
                , [Duration]
                , [CreatedOn]
                , [CreatedBy]
                , [IsPrePaid]
                , [IsPaidOut]
                )
                VALUES
                (
                [TransactionID]
                , [BusinessDayKey]
                , [BusinessTimeKey]
                , [BusinessTimeExtKey]
                , [CanceledOrVoidedItemsQuantity]
                , [CanceledOrVoidedItemsAmount]
                , [CanceledItemsQuantity]
                , [CanceledItemsAmount]
                , [VoidedItemsQuantity]
                , [VoidedItemsAmount]
                , [CorrectedDiscountsQuantity]
                , [CorrectedDiscountsAmount]
                , [ManualSaleQuantity]
                , [ManualSaleAmount]
                , [ReopensCount]
                , [Duration]
                , GETUTCDATE()
                , @ProcessID
                , [IsPrePaid]
                , [IsPaidOut]
                );";

            #endregion

            #region TransactionTables

            internal const string INSERT_TRANSACTION_TABLES = @"INSERT INTO [Transaction].[TransactionTables]
     (
         [BusinessDayKey]
         , [TransactionID]
         , [TableID]
         , [TransferDate]
         , [TransferOrder]
     )
     SELECT
        BusinessDayKey,
        TransactionID,
        TableID,
        TransferDate,
        TransferOrder
     FROM @Tables;";

            internal const string UPDATE_TRANSACTION_TABLES = @"UPDATE T
    SET T.TableID = X.TableID
    FROM [Transaction].[Transactions] T
    INNER JOIN @Tables X ON T.BusinessDayKey = X.BusinessDayKey AND T.TransactionID = X.TransactionID";

            internal const string DELETE_TABLES = @"DELETE TT
    FROM 
        [Transaction].[TransactionTables] TT WITH(NOLOCK)
            INNER JOIN 
                @Keys X 
                    ON 
                        TT.BusinessDayKey = X.BusinessDayKey 
                        AND 
                        TT.TransactionID = X.ID";

            #endregion

            /// <summary>
            /// Commands for alerts.
            /// </summary>
            internal const string QUALIFY_ALERT_PROCESS = @"UPDATE T
    SET [AlertStatus] = NULL
    FROM [Transaction].[Transactions] T
    INNER JOIN @Keys X ON T.BusinessDayKey = X.BusinessDayKey AND T.TransactionID = X.ID";
        }
    }
}
