/*
 * Persists a batch of sales transactions and their child rows (tables, products, discounts, taxes,
 * payments, receipts, actions) through the context's Execute helper. Each private helper projects
 * its items into anonymous rows and passes them as a table-valued parameter named by a [Parser]
 * SQL type. The delete helpers join on the pair BusinessDayKey and transaction ID, and the
 * product, discount and payment ones split rows by their IsCorrected flag. WriteTransactions fixes
 * the order: header entries first, then removal of existing data for transactions not flagged new,
 * then the child inserts, properties for a filtered subset, and finally clearing AlertStatus on
 * every transaction in the batch.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Tables;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
        private void WriteTransactionTables(IEnumerable<TableItem> tables)
        {
            // Each row carries the parent transaction's BusinessDayKey and ID next to the table
            // ID, so the INSERT can fill every key column from the parameter alone.
            var d0 = tables.Select(t => new { t.Transaction.BusinessDayKey, TransactionID = t.Transaction.ID, TableID = t.Table.ID, t.TransferDate, t.TransferOrder });

            Execute(
@"INSERT INTO [Transaction].[TransactionTables]
     (
         [BusinessDayKey]
         , [TransactionID]
         , [TableID]
         , [TransferDate]
         , [TransferOrder]
     )
     SELECT
        BusinessDayKey,
        TransactionID,
        TableID,
        TransferDate,
        TransferOrder
     FROM @Tables;",
             new
             {
                 Tables = AsTableValuedParameter(d0, "[Parser].[TransactionTables_v2]")
             });
        }
        /// <summary>
        /// Matches on both BusinessDayKey and TransactionID, because the update uses the two
        /// together as the transaction key; every matched row gets AlertStatus set to NULL.
        /// </summary>
        private void QualifyTransactionsToProcess(IEnumerable<Transaction> transactions)
        {
            var d0 = transactions.Select(t => new
            {
                t.ID,
                t.BusinessDayKey
            });

            Execute(
@"UPDATE T
    SET [AlertStatus] = NULL
    FROM [Transaction].[Transactions] T
    INNER JOIN @Keys X ON T.BusinessDayKey = X.BusinessDayKey AND T.TransactionID = X.ID",
              new
              {
                  Keys = AsTableValuedParameter(d0, "[Parser].[IDAndBusinessDayKey]"),
              });
        }
        /// <summary>
        /// ISNULL maps a NULL IsCorrected to 0, so this removes uncorrected products and products
        /// whose flag is NULL, leaving rows with IsCorrected = 1.
        /// </summary>
        private void DeleteTransactionsProducts(IEnumerable<Transaction> transactions)
        {
            var d0 = transactions.Select(t => new
            {
                t.ID,
                t.BusinessDayKey
            });

            Execute(
@"DELETE TP
    FROM [Transaction].[TransactionProducts] TP WITH(NOLOCK)
    INNER JOIN @Keys X ON TP.BusinessDayKey = X.BusinessDayKey AND TP.TransactionID = X.ID
    WHERE ISNULL(TP.IsCorrected, 0) = 0",
             new
             {
                 Keys = AsTableValuedParameter(d0, "[Parser].[IDAndBusinessDayKey]"),
             });
        }
        /// <summary>
        /// Same key join and IsCorrected = 0 (or NULL) rule as the product delete, applied to
        /// transaction discounts.
        /// </summary>
        private void DeleteTransactionsDiscounts(IEnumerable<Transaction> transactions)
        {
            var d0 = transactions.Select(t => new
            {
                t.ID,
                t.BusinessDayKey
            });

            Execute(
@"DELETE TD
    FROM [Transaction].[TransactionDiscounts] TD WITH(NOLOCK)
    INNER JOIN @Keys X ON TD.BusinessDayKey = X.BusinessDayKey AND TD.TransactionID = X.ID
    WHERE ISNULL(TD.IsCorrected, 0) = 0",
              new
              {
                  Keys = AsTableValuedParameter(d0, "[Parser].[IDAndBusinessDayKey]"),
              });
        }
        /// <summary>
        /// Removes payment rows whose IsCorrected is 0 or NULL; rows flagged 1 are left for
        /// DeleteTransactionsDeletedPayments.
        /// </summary>
        private void DeleteTransactionsPayments(IEnumerable<Transaction> transactions)
        {
            var d0 = transactions.Select(t => new
            {
                t.ID,
                t.BusinessDayKey
            });

            Execute(
@"DELETE TP
    FROM [Transaction].[TransactionPayments] TP WITH(NOLOCK)
    INNER JOIN @Keys X ON TP.BusinessDayKey = X.BusinessDayKey AND TP.TransactionID = X.ID
    WHERE ISNULL(TP.IsCorrected, 0) = 0",
             new
             {
                 Keys = AsTableValuedParameter(d0, "[Parser].[IDAndBusinessDayKey]"),
             });
        }
        /// <summary>
        /// Mirror of DeleteTransactionsProducts on the same table: only rows with IsCorrected = 1
        /// match. A row with IsCorrected NULL evaluates to 0, so this method keeps it and the other
        /// one deletes it.
        /// </summary>
        private void DeleteTransactionsDeletedProducts(IEnumerable<Transaction> transactions)
        {
            var d0 = transactions.Select(t => new
            {
                t.ID,
                t.BusinessDayKey
            });

            Execute(
@"DELETE TP
    FROM [Transaction].[TransactionProducts] TP WITH(NOLOCK)
    INNER JOIN @Keys X ON TP.BusinessDayKey = X.BusinessDayKey AND TP.TransactionID = X.ID
    WHERE ISNULL(TP.IsCorrected, 0) = 1",
             new
             {
                 Keys = AsTableValuedParameter(d0, "[Parser].[IDAndBusinessDayKey]"),
             });
        }
        /// <summary>
        /// Deletes the discount rows with IsCorrected = 1, the set that DeleteTransactionsDiscounts
        /// leaves in place.
        /// </summary>
        private void DeleteTransactionsDeletedDiscounts(IEnumerable<Transaction> transactions)
        {
            var d0 = transactions.Select(t => new
            {
                t.ID,
                t.BusinessDayKey
            });

            Execute(
@"DELETE TD
    FROM [Transaction].[TransactionDiscounts] TD WITH(NOLOCK)
    INNER JOIN @Keys X ON TD.BusinessDayKey = X.BusinessDayKey AND TD.TransactionID = X.ID
    WHERE ISNULL(TD.IsCorrected, 0) = 1",
              new
              {
                  Keys = AsTableValuedParameter(d0, "[Parser].[IDAndBusinessDayKey]"),
              });
        }
        /// <summary>
        /// Deletes the payment rows flagged IsCorrected = 1.
        /// </summary>
        private void DeleteTransactionsDeletedPayments(IEnumerable<Transaction> transactions)
        {
            var d0 = transactions.Select(t => new
            {
                t.ID,
                t.BusinessDayKey
            });

            Execute(
@"DELETE TP
    FROM [Transaction].[TransactionPayments] TP WITH(NOLOCK)
    INNER JOIN @Keys X ON TP.BusinessDayKey = X.BusinessDayKey AND TP.TransactionID = X.ID
    WHERE ISNULL(TP.IsCorrected, 0) = 1",
             new
             {
                 Keys = AsTableValuedParameter(d0, "[Parser].[IDAndBusinessDayKey]"),
             });
        }
        /// <summary>
        /// Has no IsCorrected filter, so every tax row for each given key pair is removed.
        /// </summary>
        private void DeleteTransactionsTaxes(IEnumerable<Transaction> transactions)
        {
            var d0 = transactions.Select(t => new
            {
                t.ID,
                t.BusinessDayKey
            });

            Execute(
@"DELETE FROM
    [Transaction].[TransactionTaxes]
FROM
    [Transaction].[TransactionTaxes] AS [T] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [T].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [T].[TransactionID] = [X].[ID];",
              new
              {
                  Keys = AsTableValuedParameter(d0, "[Parser].[IDAndBusinessDayKey]"),
              });
        }
        /// <summary>
        /// Removes all table assignments for the given transactions, with no flag filter.
        /// </summary>
        private void DeleteTransactionsTables(IEnumerable<Transaction> transactions)
        {
            var d0 = transactions.Select(t => new
            {
                t.ID,
                t.BusinessDayKey
            });

            Execute(
@"DELETE TT
    FROM 
        [Transaction].[TransactionTables] TT WITH(NOLOCK)
            INNER JOIN 
                @Keys X 
                    ON 
                        TT.BusinessDayKey = X.BusinessDayKey 
                        AND 
                        TT.TransactionID = X.ID",
                new
                {
                    Keys = AsTableValuedParameter(d0, "[Parser].[IDAndBusinessDayKey]"),
                });
        }
        /// <summary>
        /// Returns true whenever every step completes without throwing; nothing in the method
        /// yields false.
        /// </summary>
        public bool WriteTransactions(ICollection<Transaction> transactions)
        {
            // Header entries go first, so the child rows written below always follow their
            // transaction's entry.
            WriteTransactionEntries(transactions);

            // Only transactions not flagged IsNew are passed to DeleteExistingTransactionData, so
            // the inserts that follow do not sit beside earlier rows for the same keys.
            var updatedTransactions = transactions.Where(t => !t.IsNew).ToList();

            DeleteExistingTransactionData(updatedTransactions);

            var tables = transactions.SelectMany(t => t.Tables).AsList();

            WriteTransactionTables(tables);

            // Flatten is applied with each product's nested Products selector, and that result,
            // rather than only the top-level list, is what gets written and reused for discounts
            // below.
            var products = transactions.SelectMany(t => t.Products).Flatten(p => p.Products).AsList();

            WriteTransactionProducts(products);

            // Joins transaction-level discounts with the discounts attached to each product in the
            // flattened list.
            var discounts = transactions.SelectMany(t => t.Discounts).Concat(products.SelectMany(p => p.Discounts)).AsList();

            WriteTransactionDiscounts(discounts);

            // Deleted-product records are unwrapped to their Item before flattening, so nested
            // products of a deleted product go through the same Flatten step as live ones.
            var deletedProducts = transactions.SelectMany(t => t.DeletedProducts).Select(d => d.Item).AsList().Flatten(p => p.Products).AsList();

            WriteTransactionDeletedProducts(deletedProducts);

            var taxes = transactions.SelectMany(t => t.Taxes).AsList();

            WriteTransactionTaxes(taxes);

            var payments = transactions.SelectMany(t => t.Payments).AsList();

            WriteTransactionPayments(payments);

            var deletedPayments = transactions.SelectMany(t => t.DeletedPayments).Select(x => x.PaymentItem).AsList();

            WriteTransactionDeletedPayments(deletedPayments);

            var deletedDiscounts = transactions.SelectMany(t => t.DeletedDiscounts).Select(d => d.DiscountItem).AsList();

            WriteTransactionDeletedDiscounts(deletedDiscounts);

            // Transactions without a receipt are skipped here rather than passing nulls on.
            var receipts = transactions.Where(t => t.Receipt != null).Select(t => t.Receipt).AsList();

            WriteTransactionReceipts(receipts);

            var actions = transactions.SelectMany(t => t.Actions).AsList();

            WriteTransactionActions(actions);

            // A transaction is kept when it has deleted products or discounts, a manual product, a
            // nonzero ReopensCount, or IsPaidOut, or else when IsPrePaid is set. Example: no
            // deletions, no manual product, ReopensCount 0, not paid out, not prepaid gives an
            // inner AND of true, a negation of false, then false OR false, so it is excluded; the
            // same transaction with ReopensCount 2 is included.
            var d0 = transactions.Where(
                                    t => 
                                        !(
                                        !t.DeletedProducts.Any() 
                                        && 
                                        !t.DeletedDiscounts.Any()
                                        && 
                                        !t.Products.Any(x => x.IsManualProduct) 
                                        && 
                                        t.ReopensCount == 0 
                                        && 
                                        !t.IsPaidOut)
                                        ||
                                        t.IsPrePaid
                                 ).AsList();

            WriteTransactionProperties(d0);

            // Runs last over the whole batch, not just the filtered subset, so every transaction
            // written here ends with AlertStatus NULL.
            QualifyTransactionsToProcess(transactions);

            return true;
        }
    }
}
