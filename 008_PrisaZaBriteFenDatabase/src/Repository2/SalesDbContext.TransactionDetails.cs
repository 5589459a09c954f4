/*
 * Stores parsed sales transaction data in the Sales SQL Server database: receipts, actions,
 * per-transaction properties, splits and text-overlay synchronization rows. It also reads back the
 * IDs of transactions that are already stored. Each method packs its collection into a
 * table-valued parameter, either through SqlParameterFactory or AsTableValuedParameter, and runs
 * one set-based statement. Success or failure comes back as a bool instead of a thrown exception.
 * The receipt, action and properties writes stamp the context's ProcessID into CreatedBy or
 * ModifiedBy. ReadLonelyTransactions and WriteSplits change the caller's objects in place, setting
 * IDs and, for transactions, the IsNew flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Splits;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.TOSynchronization;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Holds EZ360 Sales database.
    /// </summary>
    public partial class SalesDbContext: DbContext
    {
        #region Write data methods
        /// <summary>
        /// Upserts receipts in one MERGE keyed by business day and transaction ID. Rewriting a
        /// receipt for the same transaction replaces its body, comment and time keys instead of
        /// adding a row. Returns false only when the statement throws; the error is logged and not
        /// rethrown.
        /// </summary>
        private bool WriteTransactionReceipts(ICollection<Receipt> transactionReceipts)
        {
            // An empty collection skips the database round trip and counts as success.
            if (transactionReceipts.Any())
            {
                #region Writing receipts
                // SqlParameterFactory is called as an argument inside this try, so a failure while
                // building the parameter is also caught and reported as false.
                try
                {
                    // A matched row gets GETDATE() as ModifiedOn and ProcessID as ModifiedBy; an
                    // inserted row records ProcessID as CreatedBy.
                    this.Execute(
    @"MERGE INTO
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
    );",
    SqlParameterFactory.ReceiptInsert(this.ProcessID, transactionReceipts));
                    // The count comes from the input collection, not from rows affected, so
                    // updated and inserted receipts are reported together.
                    this.LogTrace(string.Format("Transaction receipts ({0}) have been written.", transactionReceipts.Count));
                }
                catch (Exception e)
                {

                    this.LogError(string.Format("Transaction receipts have not been written. Error message: {0}", e.Message), e );
                    return false;
                }
                #endregion
            }
            return true;
        }
        
        /// <summary>
        /// Appends actions with a plain INSERT ... SELECT from the table-valued parameter. Nothing
        /// is matched against existing rows, so writing the same actions twice stores them twice.
        /// </summary>
        private bool WriteTransactionActions(ICollection<TransactionAction> transactionActions)
        {
            if (transactionActions.Any())
            {
                #region Save transaction actions
                try
                {
                    // Each action row gets ProcessID as CreatedBy; every other column is copied
                    // straight from the parameter rows.
                    this.Execute(
    @"INSERT INTO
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
    @TransactionActions;",
    SqlParameterFactory.TransactionActionInsert(this.ProcessID, transactionActions));
                    this.LogTrace(string.Format("Transaction actions ({0}) have been written.", transactionActions.Count));
                }
                catch (Exception e)
                {
                    // The failure is logged with the exception and reported as false; receipts or
                    // properties written by earlier calls are not undone here.
                    this.LogError(string.Format("Transaction actions have not been written. Error message {0}", e.Message), e);
                    return false;
                }
                #endregion
            }
            return true;
        }

        /// <summary>
        /// Upserts one properties row per transaction, keyed by business day and transaction ID.
        /// The row carries the cancel, void, discount-correction, manual-sale and reopen counters,
        /// the duration, and the prepaid and paid-out flags.
        /// </summary>
        private bool WriteTransactionProperties(ICollection<Transaction> transactions)
        {
            if (transactions.Any())
            {
                #region Save transaction properties
                try
                {
                    // Both branches take their timestamps from GETUTCDATE(): ModifiedOn on update
                    // and CreatedOn on insert. The UPDATE also sets TransactionID and
                    // BusinessDayKey to the values it matched on, which leaves them unchanged.
                    this.Execute(
    @"MERGE INTO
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
                );",
    SqlParameterFactory.TransactionPropertiesInsert(this.ProcessID, transactions));
                    this.LogTrace(string.Format("Transaction properties ({0}) have been written.", transactions.Count));
                }
                catch (Exception e)
                {
                    // As with the other writers, an exception from SqlParameterFactory while
                    // building the parameter ends up here, since the call sits inside the try.
                    this.LogError(string.Format("Transaction properties have not been written. Error message: {0}", e.Message), e);
                    return false;
                }
                #endregion
            }
            return true;
        }
        
        #endregion
        #region Read data methods

        /// <summary>
        /// Reads transaction ID's for lonely transactions and marks these transactions as new transactions (if any are found for them).
        /// </summary>
        /// <param name="lonelyTransactions">Collection of lonely transactions.</param>
        /// <returns>True if reading lonely transactions is succesful.</returns>
        public bool ReadLonelyTransactions(ICollection<Transaction> lonelyTransactions)
        {
            lonelyTransactions
                .OrderBy(t => t.Location.ID)
                .ThenBy(t => t.BusinessDayKey)
                .ThenBy(t => t.UniqueKey)
                .AsList();

            // Only left unassigned when Read throws, and that path returns before the variable is
            // used.
            ICollection<TransactionMergeModel> readTransactions;

            try
            {
                // Finds stored transactions that equal a lonely one on business day, location,
                // unique key and number. The WITH(nolock) hint allows rows from uncommitted writes
                // to be returned. The register and type conditions are commented out and play no
                // part in the match.
                readTransactions = this.Read<TransactionMergeModel>(
    @"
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
                    [T].[Number] = [X].[Number];",
                    SqlParameterFactory.TransactionInsert(this.ProcessID, lonelyTransactions));
            }
            catch (Exception)
            {
                // A failed lookup returns false without logging, and no transaction object is
                // changed.
                return false;
            }

            // When nothing matches, the transactions stay as they were and the method still
            // reports success.
            if (readTransactions != null && readTransactions.Any())
            {
                // For each read negative result update transaction object.
                foreach (var readTransaction in readTransactions)
                {
                    // Find correct transaction with uniqueKey from negative result.
                    Transaction transaction = lonelyTransactions.FirstOrDefault(t =>
                        t.Location.ID == readTransaction.LocationID &&
                        t.UniqueKey == readTransaction.UniqueKey &&
                        t.BusinessDayKey == readTransaction.BusinessDayKey);

                    // The in-memory lookup uses location, unique key and business day but not
                    // number. If two lonely transactions share those three values, the first one
                    // in collection order takes the stored ID.
                    if (transaction != null)
                    {
                        // A found transaction takes the stored ID and is flagged IsNew; unmatched
                        // transactions keep their existing ID and flag.
                        transaction.ID = readTransaction.TransactionID;
                        transaction.IsNew = true;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Upserts split headers and writes the database IDs back onto the given TransactionSplit
        /// objects. Inside a MERGE, INSERTED holds the new values of updated rows as well as
        /// inserted ones, so OUTPUT returns a row for every source row, matched or not. Existing
        /// splits therefore get their ID too. Returns false, with a log entry, only when the
        /// statement fails.
        /// </summary>
        public bool WriteSplits(ICollection<TransactionSplit> splits)
        {
            // The catch block returns, so by the time the sorting starts this holds the query
            // result.
            ICollection<SplitsMergeModel> mergeResultSplits = null;
            try
            {
                // Flattens each split to the five key columns the MERGE matches on, taking the IDs
                // from the Location and Register objects.
                var splitsInput = splits
                        .Select(s => new
                        {
                            s.BusinessDayKey,
                            LocationID = s.Location.ID,
                            RegisterID = s.Register.ID,
                            s.UniqueKey,
                            s.Date
                        });



                // Opens a dedicated connection from ConnectionString so that the OUTPUT rows can
                // be read back through Dapper's Query; the using block disposes it once the call
                // returns.
                using (var connection = new SqlConnection(this.ConnectionString))
                {
                    // A matched row only has ModifiedOn and ModifiedBy refreshed; an inserted row
                    // takes its five key columns from the source.
                    mergeResultSplits = queryExecutor.ExecuteOver(connection, connect =>
                        connect.Query<SplitsMergeModel>(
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
            INSERTED.[Date];",
                        new
                        {
                            Splits = this.AsTableValuedParameter(splitsInput, "[Parser].[TransactionSplits]")
                        }).AsList());
                }
            }
            catch (Exception e)
            {
                this.LogError(string.Format("New splits have not been written. Error message: {0}", e.Message), e);
                return false;
            }

            // Input and output are sorted by the same four keys so that their positions line up.
            // For example, inputs A (location 1, register 2) and B (location 1, register 1) sort
            // to B, A. The output rows for register 1 and then register 2 sort the same way, so B
            // gets the first TransactionSplitID and A the second.
            var sortedInputSplits = splits.OrderBy(s => s.Location.ID)
                .ThenBy(s => s.Register.ID)
                .ThenBy(s => s.UniqueKey)
                .ThenBy(s => s.Date)
                .AsList();

            var sortedOutputSplits = mergeResultSplits.OrderBy(s => s.LocationID)
                .ThenBy(s => s.RegisterID)
                .ThenBy(s => s.UniqueKey)
                .ThenBy(s => s.Date)
                .AsList();

            // The loop runs over the input count and reads the output at the same index. It
            // therefore relies on the output having a row at each position, in the same order.
            for (int i = 0; i < sortedInputSplits.Count; i++)
            {
                sortedInputSplits[i].ID = sortedOutputSplits[i].TransactionSplitID;
            }
            return true;
        }

        /// <summary>
        /// Registers transactions for text-overlay synchronization in one MERGE keyed by
        /// transaction ID and business day. A new row takes the caller's controller, video time and
        /// SynchronizedOn. An existing row keeps those columns and only has SynchronizedOn cleared
        /// to NULL.
        /// </summary>
        public bool WriteTOSynchInformations(ICollection<TOSynchInformation> toSynchInformation)
        {
            // Unlike the other writers, there is no empty check here, so an empty collection still
            // sends the MERGE.
            try
            {
                // Prepare synch information for insertion into db.
                var synchInformationInput = toSynchInformation
                    .Select(i => new
                    {
                        i.TransactionID,
                        i.BussinesDayKey,
                        i.ControllerID,
                        i.VideoDateTime,
                        i.SynchronizedOn
                    });

                // Merge synchInformations
                this.Execute(
                @"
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
            ", new { TOSynchInformation = this.AsTableValuedParameter(synchInformationInput, "[Parser].[TextOverlayTransactions_v2]") });

                // The logged count is the input size, covering both cleared and inserted rows.
                this.LogTrace(String.Format("Text Overlay Synchronization Information ({0}) have been written.", toSynchInformation.Count));
                return true;
            }
            catch (Exception e)
            {

                // Any failure, including one while building the table-valued parameter, is logged
                // and reported as false.
                this.LogError(string.Format("TextOverlay Synchronization Information have not been written. Error message: {0}", e.Message), e);
                return false;
            }
        }
        #endregion
    }
}
