/*
 * Holds one MERGE that gives each transaction split a stored row and an ID.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class SPLITS
        {
            /// <summary>
            /// Matches splits on business day, location, register, unique key and Date; a match
            /// only stamps ModifiedOn and a fixed ModifiedBy of 1. Both branches feed OUTPUT, so
            /// each input row gets its TransactionSplitID, the kind of value the transaction MERGE
            /// stores in TransactionSplitID.
            /// </summary>
            internal const string MERGE_SPLITS =
@"MERGE [Transaction].[TransactionSplits] T
    USING @Splits X
    ON T.BusinessDayKey = X.BusinessDayKey AND T.LocationID = X.LocationID AND T.RegisterID = X.RegisterID AND T.UniqueKey = X.UniqueKey AND T.Date = X.Date
    WHEN MATCHED THEN
        UPDATE SET
            ModifiedOn = GETUTCDATE(),
            ModifiedBy = 1
    WHEN NOT MATCHED THEN
        INSERT
        (
            BusinessDayKey,
            LocationID,
            RegisterID,
            UniqueKey,
            [Date]
        )
        VALUES
        (
            X.BusinessDayKey,
            X.LocationID,
            X.RegisterID,
            X.UniqueKey,
            X.[Date]
        )
        OUTPUT
            INSERTED.[TransactionSplitID],
            INSERTED.[BusinessDayKey],
            INSERTED.[LocationID],
            INSERTED.[RegisterID],
            INSERTED.[UniqueKey],
            INSERTED.[Date];";
        }
    }
}
