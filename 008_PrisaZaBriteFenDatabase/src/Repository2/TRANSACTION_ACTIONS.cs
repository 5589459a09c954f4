/*
 * Lists the transaction action definitions as ActionID, Name and DisplayAs in ActionID order, read
 * with NOLOCK.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class TRANSACTION_ACTIONS
        {
            #region SELECT

            /// <summary>
            /// Selects transaction actions.
            /// </summary>
            internal const string SELECT = @"SELECT
    [ActionID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Actions] WITH(nolock)
ORDER BY
    [ActionID] ASC;";

            #endregion
        }
    }
}
