/*
 * Lists payment categories in ID order with their cash and credit-card flags, read with NOLOCK.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class PAYMENT_CATEGORIES
        {
            #region SELECT

            /// <summary>
            /// Selects payment categories.
            /// </summary>
            internal const string SELECT = @"SELECT
    [PaymentCategoryID] AS [ID]
    , [Name]
    , [DisplayAs]
    , [IsCash]
    , [IsCreditCard]
FROM
    [Payment].[Categories] WITH(nolock)
ORDER BY
    [PaymentCategoryID] ASC;";

            #endregion
        }
    }
}
