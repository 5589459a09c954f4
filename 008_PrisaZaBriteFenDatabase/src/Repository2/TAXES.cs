/*
 * Returns the tax lines of one transaction, with TransactionTaxID as ID and TaxOrder as Order.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class TAXES
        {
            #region SELECT TAX ITEMS

            /// <summary>
            /// Selects tax items.
            /// </summary>
            internal const string SELECT_TAX_ITEMS = @"
SELECT
    [TaxID]
    , [TransactionTaxID] AS [ID]
    , [Amount]
    , [TaxOrder] AS [Order]
FROM
    [Transaction].[TransactionTaxes] WITH(nolock)
WHERE
    [TransactionID] = @TransactionID;
";

            #endregion
        }
    }
}
