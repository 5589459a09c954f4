/*
 * Marks business days for reprocessing. Each BusinessDayKey in @BusinessDayKeys gets a
 * ParserReprocessCache row with Status 0: it is inserted, or, if the day is already listed, reset
 * to 0 with ModifiedOn set to UTC now. Repeated keys in the input make the MERGE fail when that
 * day already exists.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class OLAP
        {
            #region QUALIFY PARTITIONS TO REPROCESS

            /// <summary>
            /// Qualifies partitions to be reprocessed.
            /// </summary>
            internal const string QUALIFY_PARTITION_TO_REPROCESS =
@"MERGE INTO [ParserCache].[ParserReprocessCache] [Cache]
          USING @BusinessDayKeys AS [Keys]
            ON [Cache].[BusinessDayKey] = [Keys].[BusinessDayKey]
          WHEN MATCHED THEN
            UPDATE
                    SET
                        [ModifiedOn] = GETUTCDATE(),
                        [Status] = 0
          WHEN NOT MATCHED THEN
            INSERT
            (
                [BusinessDayKey],
                [Status]
            )
            VALUES
            (
                [BusinessDayKey]
                , 0
            );";

            #endregion
        }
    }
}
