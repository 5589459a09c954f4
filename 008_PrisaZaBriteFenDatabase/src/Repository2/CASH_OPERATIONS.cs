/*
 * Upserts cash-operation rows into the shared Transaction.Transactions table and stores their
 * receipt bodies. MERGE matches on business day, location, register, unique key, type and number.
 * It writes the incoming Net into both Gross and Net and fixes Tax at 0, so an operation with Net
 * 12.50 is stored as Gross 12.50, Net 12.50, Tax 0. OUTPUT returns every matched or inserted row's
 * TransactionID with an IsNew bit that is 1 only for inserts. In the INSERT VALUES list,
 * unqualified names resolve to @CashOperations columns, because the target row does not exist in
 * that branch.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class CASH_OPERATIONS
        {
            #region MERGE

            /// <summary>
            /// Merges cash operations.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
    [Transaction].[Transactions] AS [T]
USING
    @CashOperations AS [X]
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
            , [Gross] = [X].[Net]
            , [Net] = [X].[Net]
            , [Tax] = 0
            , [VideoDateTime] = [X].[VideoDateTime]
            , [ModifiedBy] = @ProcessID
            , [ModifiedOn] = GETUTCDATE()
WHEN NOT MATCHED THEN
    INSERT
    (
        [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [Date]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [Number] 
        , [Gross]
        , [Net]
        , [Tax]
        , [UniqueKey]
        , [VideoDateTime]
        , [CreatedBy]
        , [IsCustomerSale]

    )
    VALUES
    (
        [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [Date]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [Number]
        , [Net]
        , [Net]
        , 0
        , [UniqueKey]
        , [VideoDateTime]
        , @ProcessID
        , NULL
    )
OUTPUT
    [INSERTED].[TransactionID]
    , [INSERTED].[BusinessDayKey]
    , [INSERTED].[BusinessTimeKey]
    , [INSERTED].[BusinessTimeExtKey]
    , [INSERTED].[LocationID]
    , [INSERTED].[RegisterID]
    , [INSERTED].[UniqueKey]
    , [INSERTED].[TypeID]
--    , CAST([INSERTED].[Number] AS varchar(50)) AS [Number]
    , [INSERTED].[Number]
    , CAST( (
        CASE
            WHEN $ACTION = 'INSERT' THEN 1
            WHEN $ACTION = 'UPDATE' THEN 0
            ELSE 0
        END
    ) AS bit ) AS [IsNew];";

            /// <summary>
            /// Stores one receipt body per (BusinessDayKey, TransactionID). The TransactionID comes
            /// from MERGE's OUTPUT, so MERGE has to run first for new operations. A match replaces
            /// Body and the time keys; ModifiedOn here comes from the server's local GETDATE(), not
            /// from UTC as in MERGE.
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
WHEN NOT MATCHED THEN
    INSERT
    (
        [TransactionID]
        , [Body]
        , [CreatedBy]
        , [BusinessDayKey]
        , [BusinessTimeKey]
    )
    VALUES
    (
        [TransactionID]
        , [Body]
        , @ProcessID
        , [BusinessDayKey]
        , [BusinessTimeKey]
    );";

            #endregion
        }
    }
}
