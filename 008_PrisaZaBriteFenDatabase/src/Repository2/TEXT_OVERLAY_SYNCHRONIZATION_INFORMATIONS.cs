/*
 * Records transactions for text overlay synchronization in Synchronization.Transactions.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class TEXT_OVERLAY_SYNCHRONIZATION_INFORMATIONS
        {
            #region UPDATE TEXT OVERLAY SYNCHRONIZATION INFO

            /// <summary>
            /// A transaction already listed, matched on TransactionID and BusinessDayKey, has
            /// SynchronizedOn reset to NULL and keeps its stored ControllerID and VideoDateTime. A
            /// new one is inserted with all input columns, so the input's SynchronizedOn takes
            /// effect only for new rows.
            /// </summary>
            internal const string UPDATE_TEXT_OVERLAY_SYNCHRONIZATION_INFORMATION = @"
                MERGE INTO
                    [Synchronization].[Transactions] AS [C]
                USING 
                    @TOSynchInformation AS [T]
                ON
                    [C].[TransactionID] = [T].[TransactionID]
                AND
                    [C].[BusinessDayKey] = [T].[BusinessDayKey]
                WHEN MATCHED THEN
                    UPDATE
                    SET [SynchronizedOn] = NULL
                WHEN NOT MATCHED THEN
                    INSERT
                    (
                          [TransactionID]
                        , [BusinessDayKey]
                        , [ControllerID]
                        , [VideoDateTime]
                        , [SynchronizedOn]
                    )
                    VALUES
                    (
                          [T].[TransactionID]
                        , [T].[BusinessDayKey]
                        , [T].[ControllerID]
                        , [T].[VideoDateTime]
                        , [T].[SynchronizedOn]
                    );
            ";

            #endregion
        }
    }
}
