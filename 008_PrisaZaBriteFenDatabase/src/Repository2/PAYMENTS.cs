/*
 * Reads payment types, upserts them by Name, and lists the payment lines of one transaction. MERGE
 * stores a new payment's Name upper-cased, DisplayAs as received, and the input CategoryID as
 * PaymentCategoryID. The ModifiedBy self-assignment returns existing payments in OUTPUT too, so
 * each input name comes back with its ID. SELECT_PAYMENT_ITEMS returns Amount, Change, Tip and
 * order for @TransactionID.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class PAYMENTS
        {
            #region SELECT

            /// <summary>
            /// Select payments.
            /// </summary>
            internal const string SELECT = @"SELECT
    [PaymentID] AS [ID]
    , [PaymentCategoryID] AS [CategoryID]
    , [Name]
    , [DisplayAs]
    --, [IsCreditCard]
    --, [IsCash]
FROM
    [Transaction].[Payments] WITH(nolock)
ORDER BY
    [PaymentID] ASC;";

            /// <summary>
            /// Returns the same rows as SELECT, with the category column first.
            /// </summary>
            internal const string SELECT_ALL = @"SELECT
    [PaymentCategoryID] AS [CategoryID]
    , [PaymentID] AS [ID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Payments] WITH(nolock)
ORDER BY
    [PaymentID] ASC;";

            internal const string SELECT_BY_IDS = @"SELECT
    [PaymentCategoryID] AS [CategoryID]
    , [PaymentID] AS [ID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Payments] WITH(nolock)
WHERE
    [PaymentID] IN
    (
        SELECT [ID] FROM @Keys
    )
ORDER BY
    [PaymentID] ASC;";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges payments.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Transaction].[Payments] AS [P]
USING
    @Payments AS [T]
ON
    [P].[Name] = [T].[Name]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [P].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    (
        [Name]
        , [DisplayAs]
        , [PaymentCategoryID]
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
    INSERTED.[PaymentID] AS [ID]
    , INSERTED.[Name];";

            #endregion

            #region SELECT_PAYMENT_ITEMS

            /// <summary>
            /// Selects payment items.
            /// </summary>
            internal const string SELECT_PAYMENT_ITEMS = @"
SELECT
    [PaymentID]
    , [TransactionPaymentID] AS [ID]
    , [Amount]
    , [Change]
    , [Tip]
    , [PaymentOrder] AS [Order]
    , [IsCorrected]
FROM
    [Transaction].[TransactionPayments] WITH(nolock)
WHERE
    [TransactionID] = @TransactionID;
";

            #endregion
        }
    }
}
