/*
 * Reads and adds links between locations and payment types. SELECT returns the stored pairs for
 * the location IDs in @Keys; since it is an inner join, a key listed twice returns its pairs
 * twice. INSERT keeps only input pairs for which the LEFT JOIN finds no stored LocationPaymentID,
 * so re-running it adds nothing, but duplicates within @LocationPayments are both inserted.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class LOCATION_PAYMENTS
        {
            #region SELECT

            /// <summary>
            /// Selects location payments.
            /// </summary>
            internal const string SELECT = @"SELECT
    [LocationID]
    , [PaymentID]
FROM
    [Payment].[LocationPayments] AS [LD] WITH(nolock)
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
            /// Inserts location payments.
            /// </summary>
            internal const string INSERT = @"INSERT INTO
    [Payment].[LocationPayments]
    (
        [PaymentID]
        , [LocationID]
        , [CreatedBy]
    )
SELECT
    [T].[PaymentID]
    , [T].[LocationID]
    , @ProcessID
FROM
    @LocationPayments AS [T]
        LEFT JOIN
            [Payment].[LocationPayments] AS [LP] WITH(nolock)
                ON [LP].[PaymentID] = [T].[PaymentID]
                    AND
                    [LP].[LocationID] = [T].[LocationID]
WHERE
    [LP].[LocationPaymentID] IS NULL;";

            #endregion
        }
    }
}
