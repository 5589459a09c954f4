/*
 * Writes deleted products, discounts, taxes and payments for SalesDbContext into the Transaction
 * schema tables. Each method turns a collection of domain items into a table-valued parameter
 * through SqlParameterFactory and runs one INSERT ... SELECT over it, storing @ProcessID as
 * CreatedBy. Every method returns true when it wrote its rows or had nothing to write, and false
 * after logging the first exception it catches. Deleted rows are marked with IsCorrected = 1 and
 * regular payments with NULL. Deleted products can instead go to ParserCache stored procedures
 * when _isCachingEnabled is set; the payment writers reduce oversized Amount and Change values in
 * place before inserting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Taxes;
using Dapper;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext
    {
        /// <summary>
        /// Writes deleted product items in four ordered passes: top-level non-qualifiers, child
        /// non-qualifiers, top-level qualifiers, then child qualifiers. After those it writes every
        /// discount attached to any of these products. Each pass uses either the ParserCache
        /// procedure or the direct insert. The first failure returns false and skips the remaining
        /// passes, and rows written by earlier passes are not removed here.
        /// </summary>
        private bool WriteTransactionDeletedProducts(ICollection<ProductItem> deletedProducts)
        {
            // We have to separate product items and meal set items, because we can't have self referencing tables in Dapper objects
            var deletedProductItems = deletedProducts.Where(p => p.Parent == null && !p.Product.IsQualifier).AsList();
            try
            {
                if (_isCachingEnabled)
                {
                    // With caching on, the rows go to the ParserCache procedure and no generated
                    // IDs come back, so UpdateProducts is not called on this path.
                    Execute("EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;",
                        SqlParameterFactory.ProductItemsCacheInsert(ProcessID, deletedProductItems, false));
                }
                else
                {
                    // The OUTPUT clause returns one row per inserted item, mapped into
                    // ProductItemMergeModel. Each row holds the new TransactionProductID,
                    // TransactionID, ProductID, ProductOrder, and ParentID with NULL turned into
                    // 0. IsCorrected is fixed at 1 to mark the rows as deleted.
                    var productItemInsert = Read<ProductItemMergeModel>(
                        @"INSERT INTO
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
        , [CorrectionTypeID]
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
    , 1
    , [CorrectionTypeID]
FROM
    @TransactionProducts;", SqlParameterFactory.ProductItemsInsert(ProcessID, deletedProductItems));
                    // Pairs the source items with the OUTPUT rows; the passes below run only after
                    // this returns.
                    UpdateProducts(deletedProductItems, productItemInsert);
                }
                // The logged count is the number of items sent, whichever path was taken.
                LogTrace($"Deleted products (products and meal sets) in transactions ({deletedProductItems.Count}) have been written.");
            }
            catch (Exception ex)
            {
                // Returning here skips the child, qualifier and discount passes as well.
                LogError($"Deleted products (products and meal sets) in transactions have not been written. Error message: {ex.Message}", ex);
                return false;
            }

            // Items that have a Parent and are not qualifiers. This pass is skipped entirely when
            // the list is empty.
            var mealSetItems = deletedProducts.Where(p => p.Parent != null && !p.Product.IsQualifier).AsList();
            if (mealSetItems.Any())
            {
                try
                {
                    if (_isCachingEnabled)
                    {
                        Execute("EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;",
                            SqlParameterFactory.ProductItemsCacheInsert(ProcessID, mealSetItems, false));
                    }
                    else
                    {
                        // Same INSERT with OUTPUT as the top-level pass; only the parameter rows
                        // differ.
                        var mealSetInsert = Read<ProductItemMergeModel>(
                            @"INSERT INTO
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
        , [CorrectionTypeID]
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
    , 1
    , [CorrectionTypeID]
FROM
    @TransactionProducts;", SqlParameterFactory.ProductItemsInsert(ProcessID, mealSetItems));
                        // Runs after the top-level items were written and updated in the first
                        // pass.
                        UpdateProducts(mealSetItems, mealSetInsert);
                    }
                    LogTrace($"Deleted products (in meal sets) in transactions ({mealSetItems.Count}) have been written.");
                }
                catch (Exception ex)
                {
                    LogError(
                        $"Deleted products (in meal sets) in transactions have not been written. Error message: {ex.Message}", ex);
                    return false;
                }
            }

            // Top-level qualifiers, set apart from the other top-level items by
            // Product.IsQualifier.
            var qualifierItems = deletedProducts.Where(p => p.Parent == null && p.Product.IsQualifier).AsList();
            if (qualifierItems.Any())
            {
                try
                {
                    if (_isCachingEnabled)
                    {
                        Execute("EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;",
                            SqlParameterFactory.ProductItemsCacheInsert(ProcessID, qualifierItems, false));
                    }
                    else
                    {
                        var qualifierInsert = Read<ProductItemMergeModel>(
                            @"INSERT INTO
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
        , [CorrectionTypeID]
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
    , 1
    , [CorrectionTypeID]
FROM
    @TransactionProducts;", SqlParameterFactory.ProductItemsInsert(ProcessID, qualifierItems));
                        UpdateProducts(qualifierItems, qualifierInsert);
                    }
                    LogTrace($"Deleted products (qualifiers) in transactions ({qualifierItems.Count}) have been written.");
                }
                catch (Exception ex)
                {
                    LogError(
                        $"Deleted products (qualifiers) in transactions have not been written. Error message: {ex.Message}", ex);
                    return false;
                }
            }

            // Qualifiers that have a Parent, the last product pass. Each of the four filters takes
            // one combination of Parent null or not and IsQualifier true or false, so every item
            // falls into exactly one pass.
            var qualifierInMealSetItems = deletedProducts.Where(p => p.Parent != null && p.Product.IsQualifier).AsList();
            if (qualifierInMealSetItems.Any())
            {
                try
                {
                    if (_isCachingEnabled)
                    {
                        Execute("EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;",
                            SqlParameterFactory.ProductItemsCacheInsert(ProcessID, qualifierInMealSetItems, false));
                    }
                    else
                    {
                        var qualifierInMealSetInsert = Read<ProductItemMergeModel>(
                            @"INSERT INTO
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
        , [CorrectionTypeID]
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
    , 1
    , [CorrectionTypeID]
FROM
    @TransactionProducts;", SqlParameterFactory.ProductItemsInsert(ProcessID, qualifierInMealSetItems));
                        UpdateProducts(qualifierInMealSetItems, qualifierInMealSetInsert);
                    }
                    LogTrace(
                        $"Deleted products (qualifiers) in transactions ({qualifierInMealSetItems.Count}) have been written.");
                }
                catch (Exception ex)
                {
                    LogError(
                        $"Delted products (qualifiers) in transactions have not been written. Error message: {ex.Message}", ex);
                    return false;
                }
            }

            // Discounts are gathered from every deleted product, whatever its pass, and are
            // written after all products. A product whose Discounts is null makes this throw
            // outside the try.
            var productDiscounts = deletedProducts.SelectMany(p => p.Discounts).AsList();
            if (productDiscounts.Any())
            {
                try
                {
                    if (_isCachingEnabled)
                    {
                        // The discount procedure gets true as its last argument, where the product
                        // passes give false.
                        Execute("EXEC [ParserCache].[InsertDeletedDiscounts] @TransactionDiscounts;",
                            SqlParameterFactory.DiscountItemsCacheInsert(ProcessID, productDiscounts, true));
                    }
                    else
                    {
                        // No OUTPUT clause here, so nothing is fed back to the items. ParentID
                        // comes from the parameter rows and IsCorrected is 1.
                        Execute(
                        @"INSERT INTO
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
    , 1
FROM
    @TransactionDiscounts;", SqlParameterFactory.DiscountItemInsert(ProcessID, productDiscounts));
                    }
                    LogTrace($"Deleted product discounts in transactions ({productDiscounts.Count}) have been written.");
                }
                catch (Exception ex)
                {
                    LogError($"Deleted product discounts in transactions have not been written. Error message: {ex.Message}", ex);
                    return false;
                }
            }
            // Reached only when every pass either succeeded or was skipped as empty.
            return true;
        }

        /// <summary>
        /// Inserts tax items in one statement, with no caching branch and no IsCorrected column. An
        /// empty collection writes nothing and returns true; a caught exception is logged and
        /// returns false.
        /// </summary>
        private bool WriteTransactionTaxes(ICollection<TaxItem> transactionTaxes)
        {
            if (transactionTaxes.Any())
            {
                try
                {
                    Execute(
                        @"INSERT INTO
    [Transaction].[TransactionTaxes]
    (
        [TransactionID]
        , [TaxID]
        , [Amount]
        , [TaxOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
    )
SELECT
    [TransactionID]
    , [TaxID]
    , [Amount]
    , [TaxOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
FROM
    @TransactionTaxes", SqlParameterFactory.TaxItemInsert(ProcessID, transactionTaxes));
                    LogTrace($"Tax items in transaction ({transactionTaxes.Count} have been written");
                }
                catch (Exception ex)
                {
                    LogError($"Tax items in transactions have not been written. Error message: {ex.Message}", ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts regular payments with IsCorrected NULL, which sets them apart from deleted
        /// payments written into the same table. Oversized Amount and Change values are reduced
        /// first, in place, so the caller's PaymentItem objects are changed too.
        /// </summary>
        private bool WriteTransactionPayments(ICollection<PaymentItem> transactionPayments)
        {
            if (transactionPayments.Any())
            {
                // Only values strictly above 214748.3647 are touched; a value equal to it, or a
                // negative one, passes unchanged. Tip is not checked.
                var outOfRangePayments = transactionPayments.Where(p => p.Amount > 214748.3647m || p.Change > 214748.3647m).AsList();
                if (outOfRangePayments.Any())
                {
                    foreach (var payment in outOfRangePayments)
                    {
                        if (payment.Amount > 214748.3647m)
                        {
                            var before = payment.Amount;
                            // Repeated subtraction leaves a value above zero and at most the
                            // limit. For example, 500000 becomes 285251.6353 and then 70503.2706,
                            // which is logged as changed from 500,000.00 to 70,503.27.
                            while (payment.Amount > 214748.3647m)
                            {
                                payment.Amount -= 214748.3647m;
                            }
                            // Logged as an error even though the payment is still written, now
                            // with the reduced value. payment.Transaction must be non-null for
                            // this message.
                            LogError($"Arithmetic overflow on Payment item on Amount in transaction: {payment.Transaction.ID}. Changed from {before:#,0.00} to {payment.Amount:#,0.00}.");
                        }

                        // Change is checked independently of Amount, so one payment can log two
                        // errors.
                        if (payment.Change > 214748.3647m)
                        {
                            var before = payment.Change;
                            while (payment.Change > 214748.3647m)
                            {
                                payment.Change -= 214748.3647m;
                            }
                            LogError($"Arithmetic overflow on Payment item on Change in transaction: {payment.Transaction.ID}. Changed from {before:#,0.00} to {payment.Change:#,0.00}.");
                        }
                    }
                }

                try
                {
                    // One INSERT ... SELECT over a parameter built from the whole collection,
                    // including the values reduced above.
                    Execute(
@"INSERT INTO
    [Transaction].[TransactionPayments]
    (
        [TransactionID]
        , [PaymentID]
        , [Amount]
        , [PaymentOrder]
        , [Change]
        , [Tip]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [IsCorrected]
    )
SELECT
    [TransactionID]
    , [PaymentID]
    , [Amount]
    , [PaymentOrder]
    , [Change]
    , [Tip]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , NULL
FROM
    @TransactionPayments", SqlParameterFactory.PaymentItemInsert(ProcessID, transactionPayments));
                    // A failure in this statement leaves the in-place reductions on the payment
                    // objects.
                    LogTrace($"Payment items in transactions ({transactionPayments.Count}) have been written.");
                }
                catch (Exception ex)
                {
                    LogError($"Payment items in transactions have not been written. Error message: {ex.Message}", ex);
                    return false;
                }
            }
            // Returned both after a successful write and when the collection was empty.
            return true;
        }

        /// <summary>
        /// Writes cash operation payments into the same TransactionPayments table as transaction
        /// payments, with the same reduction and IsCorrected NULL. Its parameter is built through
        /// CashOperationPaymentItemInsert instead.
        /// </summary>
        private bool WriteCashOperationPayments(ICollection<CashOperationPaymentItem> cashOperationPayments)
        {
            if (cashOperationPayments.Any())
            {
                var outOfRangePayments = cashOperationPayments.Where(p => p.Amount > 214748.3647m || p.Change > 214748.3647m).AsList();
                if (outOfRangePayments.Any())
                {
                    foreach (var payment in outOfRangePayments)
                    {
                        if (payment.Amount > 214748.3647m)
                        {
                            var before = payment.Amount;
                            while (payment.Amount > 214748.3647m)
                            {
                                payment.Amount -= 214748.3647m;
                            }
                            // The ID in this message comes from payment.CashOperation, so
                            // CashOperation must be set on every oversized item.
                            LogError($"Arithmetic overflow on Payment item on Amount in transaction: {payment.CashOperation.ID}. Changed from {before:#,0.00} to {payment.Amount:#,0.00}.");
                        }

                        if (payment.Change > 214748.3647m)
                        {
                            var before = payment.Change;
                            while (payment.Change > 214748.3647m)
                            {
                                payment.Change -= 214748.3647m;
                            }
                            LogError($"Arithmetic overflow on Payment item on Change in transaction: {payment.CashOperation.ID}. Changed from {before:#,0.00} to {payment.Change:#,0.00}.");
                        }
                    }
                }

                try
                {
                    // Rows for cash operations land in TransactionPayments next to transaction
                    // payments. Only the factory that fills @TransactionPayments differs.
                    Execute(
@"INSERT INTO
    [Transaction].[TransactionPayments]
    (
        [TransactionID]
        , [PaymentID]
        , [Amount]
        , [PaymentOrder]
        , [Change]
        , [Tip]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [IsCorrected]
    )
SELECT
    [TransactionID]
    , [PaymentID]
    , [Amount]
    , [PaymentOrder]
    , [Change]
    , [Tip]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , NULL
FROM
    @TransactionPayments", SqlParameterFactory.CashOperationPaymentItemInsert(ProcessID, cashOperationPayments));
                    LogTrace($"Payment items in cash operations ({cashOperationPayments.Count}) have been written.");
                }
                catch (Exception ex)
                {
                    LogError($"Payment items in cash operations have not been written. Error message: {ex.Message}", ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes deleted payments with the same range reduction and the same PaymentItemInsert
        /// parameter as WriteTransactionPayments. The only difference in the SQL is the literal 1
        /// for IsCorrected.
        /// </summary>
        private bool WriteTransactionDeletedPayments(ICollection<PaymentItem> transactionDeletedPayments)
        {
            if (transactionDeletedPayments.Any())
            {
                var outOfRangePayments = transactionDeletedPayments.Where(p => p.Amount > 214748.3647m || p.Change > 214748.3647m).AsList();
                if (outOfRangePayments.Any())
                {
                    foreach (var payment in outOfRangePayments)
                    {
                        if (payment.Amount > 214748.3647m)
                        {
                            var before = payment.Amount;
                            while (payment.Amount > 214748.3647m)
                            {
                                payment.Amount -= 214748.3647m;
                            }
                            LogError($"Arithmetic overflow on Payment item on Amount in transaction: {payment.Transaction.ID}. Changed from {before:#,0.00} to {payment.Amount:#,0.00}.");
                        }

                        if (payment.Change > 214748.3647m)
                        {
                            var before = payment.Change;
                            while (payment.Change > 214748.3647m)
                            {
                                payment.Change -= 214748.3647m;
                            }
                            LogError($"Arithmetic overflow on Payment item on Change in transaction: {payment.Transaction.ID}. Changed from {before:#,0.00} to {payment.Change:#,0.00}.");
                        }
                    }
                }

                try
                {
                    // Same column list and source as the regular payment insert; the IsCorrected
                    // value of 1 is what marks these rows as deleted.
                    Execute(
@"INSERT INTO
    [Transaction].[TransactionPayments]
    (
        [TransactionID]
        , [PaymentID]
        , [Amount]
        , [PaymentOrder]
        , [Change]
        , [Tip]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [IsCorrected]
    )
SELECT
    [TransactionID]
    , [PaymentID]
    , [Amount]
    , [PaymentOrder]
    , [Change]
    , [Tip]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , 1
FROM
    @TransactionPayments", SqlParameterFactory.PaymentItemInsert(ProcessID, transactionDeletedPayments));
                    // Counts the items passed in, not rows reported by the database.
                    LogTrace($"Deleted Payment items in transactions ({transactionDeletedPayments.Count}) have been written.");
                }
                catch (Exception ex)
                {
                    LogError($"Deleted Payment items in transactions have not been written. Error message: {ex.Message}", ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes deleted discounts passed in directly, with the same SQL as the discount pass of
        /// WriteTransactionDeletedProducts. It always uses the direct insert and never checks
        /// _isCachingEnabled. An empty collection returns true without touching the database.
        /// </summary>
        private bool WriteTransactionDeletedDiscounts(ICollection<DiscountItem> transactionDeletedDiscounts)
        {
            if (transactionDeletedDiscounts.Any())
            {
                try
                {
                    Execute(
                        @"INSERT INTO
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
    , 1
FROM
    @TransactionDiscounts;", SqlParameterFactory.DiscountItemInsert(ProcessID, transactionDeletedDiscounts));
                    // Logged only after Execute returns without throwing.
                    LogTrace($"Deleted discounts in transactions ({transactionDeletedDiscounts.Count}) have been written.");
                }
                catch (Exception ex)
                {
                    LogError($"Deleted discounts in transactions have not been written. Error message: {ex.Message}", ex);
                    return false;
                }
            }
            // False is returned only from the catch, so true also covers the empty case.
            return true;
        }
    }
}
