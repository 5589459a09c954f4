/*
 * Reads brand product categories and deletes and writes the per-transaction rows (products,
 * discounts and related child tables) for one SalesDbContext. Two shared values steer every write:
 * when _isCachingEnabled is set, deletion is skipped and rows go through [ParserCache] stored
 * procedures; otherwise plain DELETE and INSERT statements run against [Transaction] tables, and
 * every inserted row is stamped with ProcessID as CreatedBy. Product items are written in four
 * ordered batches, and in the direct path each batch reads generated IDs back through OUTPUT and
 * UpdateProducts copies them onto the in-memory ProductItem objects. Each method reports failure
 * by logging and returning false rather than throwing.
 */
using Dapper;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
        #region Functions
        /// <summary>
        /// Each row is split at the ID column into a leading brand id and a ProductCategory, and
        /// the category is linked to the matching Brand from the supplied list before being
        /// collected into a sorted list.
        /// </summary>
        private ConcurrentSortedList<long, ProductCategory> ReadBrandProductCategories(string sqlQuery, object parameters, ConcurrentSortedList<long, Brand> brands)
        => Read<long, ProductCategory, ProductCategory>(sqlQuery, parameters, "ID", (long brandId, ProductCategory category) =>
        {
            // Categories of the same brand end up sharing this one Brand instance from the brands
            // list instead of getting copies.
            var brand = brands[brandId];
            category.Brand = brand;

            return category;
        }).AsConcurrentSortedList();

        /// <summary>
        /// Deletes existing transaction data that is associated which transactions supplied.
        /// </summary>
        /// <param name="transactions">
        /// A collection of transactions. The transaction are used to evaluate existing data to be 
        /// deleted.
        /// </param>
        /// <returns>
        /// True if it was deleted fine, otherwise false.
        /// </returns>
        private bool DeleteExistingTransactionData(ICollection<Transaction> transactions)
        {
            // With caching enabled nothing is deleted and the method reports success at once.
            if (_isCachingEnabled == false)
            {
                // Deletes run once per business day, so five transactions spread over two days
                // give two rounds of up to six DELETE statements each.
                var transactionGroups = transactions.GroupBy(t => t.BusinessDayKey);

                // Starts as true and is only ever set to false; each DELETE sits in its own try
                // block, so a failure on one table is logged and the remaining tables are still
                // cleared, and the caller only learns that at least one delete failed.
                var deleted = true;

                foreach (var transactionGroup in transactionGroups)
                {
                    // One @Keys parameter of (BusinessDayKey, ID) pairs for the whole day group is
                    // reused by the five DELETE statements that follow.
                    var parameters = SqlParameterFactory.BusinessDayKeyAndId(ProcessID, transactionGroup.Select(b => b).AsList());

                    try
                    {
                        // The join matches on both BusinessDayKey and TransactionID, so only rows
                        // belonging to the exact transactions in this group are removed.
                        var rows = Execute(@"DELETE FROM
    [Transaction].[TransactionProducts]
FROM
    [Transaction].[TransactionProducts] AS [P] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [P].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [P].[TransactionID] = [X].[ID];", parameters);

                        LogTrace($"Transactions' products ({rows}) have been deleted.");
                    }
                    catch (Exception e)
                    {
                        deleted = false;
                        LogError($"Could not delete transactions' products. Error message: {e.Message}.", e);
                    }

                    try
                    {
                        var rows = Execute(@"DELETE FROM
    [Transaction].[TransactionDiscounts]
FROM
    [Transaction].[TransactionDiscounts] AS [D] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [D].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [D].[TransactionID] = [X].[ID];", parameters);

                        LogTrace($"Transactions' discount ({rows}) have been deleted.");
                    }
                    catch (Exception e)
                    {
                        deleted = false;
                        LogError($"Could not delete transactions' discounts. Error message: {e.Message}", e);
                    }

                    try
                    {
                        var rows = Execute(@"DELETE FROM
    [Transaction].[TransactionTaxes]
FROM
    [Transaction].[TransactionTaxes] AS [T] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [T].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [T].[TransactionID] = [X].[ID];", parameters);

                        LogTrace($"Transactions' taxes ({rows}) have been deleted.");
                    }
                    catch (Exception e)
                    {
                        deleted = false;
                        LogError($"Could not delete transactions' taxes. Error message: {e.Message}", e);
                    }

                    try
                    {
                        var rows = Execute(@"DELETE FROM
    [Transaction].[TransactionPayments]
FROM
    [Transaction].[TransactionPayments] AS [P] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [P].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [P].[TransactionID] = [X].[ID];", parameters);

                        LogTrace($"Transactions payments' ({rows}) have been deleted.");
                    }
                    catch (Exception e)
                    {
                        deleted = false;
                        LogError($"Could not delete transactions' payments. Error message: {e.Message}", e);
                    }

                    try
                    {
                        var rows = Execute(@"DELETE TT
    FROM 
        [Transaction].[TransactionTables] TT WITH(NOLOCK)
            INNER JOIN 
                @Keys X 
                    ON 
                        TT.BusinessDayKey = X.BusinessDayKey 
                        AND 
                        TT.TransactionID = X.ID", parameters);

                        LogTrace($"Transactions' tables ({rows}) have been deleted.");
                    }
                    catch (Exception e)
                    {
                        deleted = false;
                        LogError($"Could not delete transactions' tables. Error message: {e.Message}", e);
                    }

                    // Action rows are cleared only for some transactions, so their keys are
                    // gathered separately and get their own parameter set.
                    var transactionActions = new List<Transaction>();

                    foreach (var transaction in transactionGroup)
                    {
                        // A transaction is kept out only when it has exactly one action and that
                        // action is a TransactionServedAction; for example a transaction with no
                        // actions, two actions, or one action of another type is added and has its
                        // action rows deleted.
                        if (transaction.Actions.Count != 1 || transaction.Actions.First() is TransactionServedAction _ == false)
                        {
                            transactionActions.Add(transaction);
                        }
                    }

                    // Skipping an empty list avoids sending a DELETE with no keys when every
                    // transaction in the day holds only a single served action.
                    if (transactionActions.Any())
                    {
                        var parameters1 = SqlParameterFactory.BusinessDayKeyAndId(ProcessID, transactionActions);

                        try
                        {
                            var rows = Execute(@"DELETE FROM
    [Transaction].[TransactionActions]
FROM
    [Transaction].[TransactionActions] AS [A] WITH(nolock)
        INNER JOIN 
            @Keys AS [X]
                ON
                    [A].[BusinessDayKey] = [X].[BusinessDayKey]
                    AND
                    [A].[TransactionID] = [X].[ID];", parameters1);

                            LogTrace($"Transactions' actions ({rows}) have been deleted.");
                        }
                        catch (Exception e)
                        {
                            deleted = false;
                            LogError($"Could not delete transactions' actions. Error message: {e.Message}", e);
                        }
                    }
                }

                return deleted;
            }

            return true;
        }

        /// <summary>
        /// Writes product items in four batches in a fixed order: top-level non-qualifiers, child
        /// non-qualifiers, top-level qualifiers, child qualifiers. Parent batches run first, and in
        /// the direct path their generated IDs are copied onto the items before the child batches'
        /// parameters are built. The first failing batch is logged and ends the method with false;
        /// later batches are not attempted and batches already written are not undone here.
        /// </summary>
        private bool WriteTransactionProducts(ICollection<ProductItem> transactionProducts)
        {
            // Top-level items that are not qualifiers; an item with Parent null and IsQualifier
            // false lands here.
            var parentProducts = transactionProducts.Where(p => p.Parent == null && p.Product.IsQualifier == false).AsList();

            if (parentProducts.Any())
            {
                try
                {
                    // The cache procedure returns nothing, so in this mode the items keep whatever
                    // ID they already had.
                    if (_isCachingEnabled)
                    {
                        Execute(@"EXEC [ParserCache].[InsertProducts] @TransactionProducts;", SqlParameterFactory.ProductItemsCacheInsert(ProcessID, parentProducts));
                    }
                    else
                    {
                        var parameters = SqlParameterFactory.ProductItemsInsert(ProcessID, parentProducts);

                        // OUTPUT returns each generated TransactionProductID together with the
                        // columns UpdateProducts sorts on; a null ParentID comes back as 0 so it
                        // lines up with the 0 used for parentless items on the C# side. CreatedBy
                        // is set to the process ID and IsCorrected is always written as NULL.
                        var insertedProductItems = Read<ProductItemMergeModel>(@"INSERT INTO
    [Transaction].[TransactionProducts]
    (
        [TransactionID]
        , [ProductID]
        , [Amount]
        , [Price]
        , [Quantity]
        , [ProductOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
    )
OUTPUT
    [INSERTED].[TransactionProductID]
    , [INSERTED].[TransactionID]
    , [INSERTED].[ProductID]
    , [INSERTED].[ProductOrder]
    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]
SELECT
    [TransactionID]
    , [ProductID]
    , [Amount]
    , [Price]
    , [Quantity]
    , [ProductOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , NULL
FROM
    @TransactionProducts;", parameters);

                        // Copies the generated IDs onto parentProducts so that the child batches
                        // below, built afterwards, run with their parents' database IDs in place.
                        UpdateProducts(parentProducts, insertedProductItems);
                    }

                    LogTrace($"Products (products and meal sets) in transactions({parentProducts.Count}) have been written.");
                }
                catch (Exception e)
                {
                    LogError($"Products (products and meal sets) in transactions have not been written. Error message: {e.Message}", e);
                    return false;
                }
            }

            // Child non-qualifier items, written only after the top-level batch has succeeded.
            var mealsetProducts = transactionProducts.Where(p => p.Parent != null && p.Product.IsQualifier == false).AsList();

            if (mealsetProducts.Any())
            {
                try
                {
                    if (_isCachingEnabled)
                    {
                        Execute(@"EXEC [ParserCache].[InsertProducts] @TransactionProducts;", SqlParameterFactory.ProductItemsCacheInsert(ProcessID, mealsetProducts));
                    }
                    else
                    {
                        var parameters = SqlParameterFactory.ProductItemsInsert(ProcessID, mealsetProducts);

                        var insertedProductItems = Read<ProductItemMergeModel>(@"INSERT INTO
    [Transaction].[TransactionProducts]
    (
        [TransactionID]
        , [ProductID]
        , [Amount]
        , [Price]
        , [Quantity]
        , [ProductOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
    )
OUTPUT
    [INSERTED].[TransactionProductID]
    , [INSERTED].[TransactionID]
    , [INSERTED].[ProductID]
    , [INSERTED].[ProductOrder]
    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]
SELECT
    [TransactionID]
    , [ProductID]
    , [Amount]
    , [Price]
    , [Quantity]
    , [ProductOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , NULL
FROM
    @TransactionProducts;", parameters);

                        UpdateProducts(mealsetProducts, insertedProductItems);
                    }

                    LogTrace($"Products (in meal sets) in transactions ({mealsetProducts.Count}) have been written.");
                }
                catch (Exception e)
                {
                    LogError($"Products (in meal sets) have not been written. Error message: {e.Message}", e);
                    return false;
                }
            }

            // Top-level qualifier items form their own batch, run after both non-qualifier
            // batches.
            var qualifiersParent = transactionProducts.Where(p => p.Parent == null && p.Product.IsQualifier).AsList();

            if (qualifiersParent.Any())
            {
                try
                {
                    if (_isCachingEnabled)
                    {
                        Execute(@"EXEC [ParserCache].[InsertProducts] @TransactionProducts;", SqlParameterFactory.ProductItemsCacheInsert(ProcessID, qualifiersParent));
                    }
                    else
                    {
                        var parameters = SqlParameterFactory.ProductItemsInsert(ProcessID, qualifiersParent);

                        var insertedProductItems = Read<ProductItemMergeModel>(@"INSERT INTO
    [Transaction].[TransactionProducts]
    (
        [TransactionID]
        , [ProductID]
        , [Amount]
        , [Price]
        , [Quantity]
        , [ProductOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
    )
OUTPUT
    [INSERTED].[TransactionProductID]
    , [INSERTED].[TransactionID]
    , [INSERTED].[ProductID]
    , [INSERTED].[ProductOrder]
    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]
SELECT
    [TransactionID]
    , [ProductID]
    , [Amount]
    , [Price]
    , [Quantity]
    , [ProductOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , NULL
FROM
    @TransactionProducts;", parameters);

                        UpdateProducts(qualifiersParent, insertedProductItems);
                    }

                    LogTrace($"Products (qualifiers) in transactions ({qualifiersParent.Count}) have been written.");
                }
                catch (Exception e)
                {
                    LogError($"Products (qualifiers) in transactions have not been written. Error message: {e.Message}", e);
                    return false;
                }
            }

            // Child qualifier items come last, after the top-level qualifiers have received their
            // IDs.
            var qualifiersChild = transactionProducts.Where(p => p.Parent != null && p.Product.IsQualifier).AsList();

            if (qualifiersChild.Any())
            {
                try
                {
                    if (_isCachingEnabled)
                    {
                        Execute(@"EXEC [ParserCache].[InsertProducts] @TransactionProducts;", SqlParameterFactory.ProductItemsCacheInsert(ProcessID, qualifiersChild));
                    }
                    else
                    {
                        var parameters = SqlParameterFactory.ProductItemsInsert(ProcessID, qualifiersChild);

                        var insertedProductItems = Read<ProductItemMergeModel>(@"INSERT INTO
    [Transaction].[TransactionProducts]
    (
        [TransactionID]
        , [ProductID]
        , [Amount]
        , [Price]
        , [Quantity]
        , [ProductOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
    )
OUTPUT
    [INSERTED].[TransactionProductID]
    , [INSERTED].[TransactionID]
    , [INSERTED].[ProductID]
    , [INSERTED].[ProductOrder]
    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]
SELECT
    [TransactionID]
    , [ProductID]
    , [Amount]
    , [Price]
    , [Quantity]
    , [ProductOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , NULL
FROM
    @TransactionProducts;", parameters);

                        UpdateProducts(qualifiersChild, insertedProductItems);
                    }

                    LogTrace($"Products (qualifiers) in transactions ({qualifiersChild.Count}) have been written.");
                }
                catch (Exception e)
                {
                    LogError($"Products (qualifiers) in transactions have not been written. Error message {e.Message}", e);
                    return false;
                }
            }

            // Reached when every non-empty batch succeeded, or when all four batches were empty.
            return true;
        }

        /// <summary>
        /// Matches inserted rows back to items by sorting both lists on the same composite key and
        /// pairing them by position, because OUTPUT rows carry no reference to the in-memory
        /// objects. For example, two items in transaction 7 with product 3 and orders 1 and 2,
        /// returned by OUTPUT in the order 2 then 1, are both sorted to order 1 then 2, so each
        /// item receives the ID of the row with its own ProductOrder. This relies on the result
        /// holding at least as many rows as there are items, otherwise the indexer throws, and on
        /// the key being unique, since items that share all four values are paired in whatever
        /// order the sort leaves them.
        /// </summary>
        private void UpdateProducts(ICollection<ProductItem> productItems, ICollection<ProductItemMergeModel> insertedProductItems)
        {
            // Parentless items sort under parent id 0, mirroring the ISNULL(ParentID, 0) applied
            // in the OUTPUT clause.
            var insertedTransactionProducts = productItems.OrderBy(p => p.Parent?.ID ?? 0).ThenBy(p => p.Transaction.ID).ThenBy(p => p.Product.ID).ThenBy(p => p.Order).AsList();

            // ParentID is nullable on the merge model, so null is also mapped to 0 here to keep
            // both sort orders identical.
            var resultProducts = insertedProductItems.OrderBy(p => p.ParentID ?? 0).ThenBy(p => p.TransactionID).ThenBy(p => p.ProductID).ThenBy(p => p.ProductOrder).AsList();

            for (var i = 0; i < insertedTransactionProducts.Count; i++)
            {
                // Only the ID is written back; the other fields of each item are left as they
                // were.
                insertedTransactionProducts[i].ID = resultProducts[i].TransactionProductID;
            }
        }

        /// <summary>
        /// Writes all discount items as a single batch. Unlike products, no generated IDs are read
        /// back, so the DiscountItem objects are not updated after the insert. Any exception is
        /// logged and turned into a false result.
        /// </summary>
        private bool WriteTransactionDiscounts(ICollection<DiscountItem> discounts)
        {
            try
            {
                if (_isCachingEnabled)
                {
                    // In caching mode the discounts go to the cache procedure instead of the
                    // [Transaction].[TransactionDiscounts] table.
                    Execute(@"EXEC [ParserCache].[InsertDiscounts] @TransactionDiscounts;", SqlParameterFactory.DiscountItemsCacheInsert(ProcessID, discounts));
                }
                else
                {
                    // The insert copies the table-valued parameter row for row, setting CreatedBy
                    // to the process ID and IsCorrected to NULL in the same way as the product
                    // inserts.
                    Execute(@"INSERT INTO
    [Transaction].[TransactionDiscounts]
    (
        [TransactionID]
        , [DiscountID]
        , [Amount]
        , [Quantity]
        , [DiscountOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
    )
SELECT
    [TransactionID]
    , [DiscountID]
    , [Amount]
    , [Quantity]
    , [DiscountOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , NULL
FROM
    @TransactionDiscounts;", SqlParameterFactory.DiscountItemInsert(ProcessID, discounts));
                }

                // The logged count is the size of the collection passed in, not a row count
                // returned by the database.
                LogTrace($"Discounts in transactions ({discounts.Count}) have been written.");

                return true;
            }
            catch (Exception e)
            {
                LogError($"Discounts in transactions have not been written. Error message: {e.Message}", e);
                return false;
            }
        }

        #endregion
    }
}
