/*
 * Reads sales transactions, their payments and lookup lists from SQL Server, and merges batches of
 * transactions into [Transaction].[Transactions]. The public readers each open their own
 * SqlConnection, run a query through queryExecutor.ExecuteOver, and use Dapper multi-mapping to
 * split each row into linked objects. WriteTransactionEntries runs a MERGE, pairs the returned
 * rows back to the input by sorting both on the same keys, and then registers cache definitions
 * when caching is on. The private Read* helpers link each row to parent collections that must be
 * loaded before them, looking parents up by the key read at the start of the row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Tables;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>Responsible for reading and writing database models.</summary>
    public partial class SalesDbContext : DbContext
    {
        /// <summary>
        /// Gets Transactions with corresponding receipt
        /// </summary>
        public List<Transaction> GetTransactionsAndReceipt(ICollection<TransactionIdentification> identifications)
        {
            // A new connection is created for every call and disposed when the using block ends,
            // so nothing is shared between calls.
            using (var connection = new SqlConnection(ConnectionString))
            {
                return queryExecutor.ExecuteOver(
                    connection,
                    dbConnection =>
                    {
                        // The CTE keeps only sales (TypeID 1) that match a passed identification.
                        // ROW_NUMBER numbers rows within each business day, location and number,
                        // newest Date first, and RN = 1 keeps one row per identification. Example:
                        // two rows for the same day, location and number dated 10:00 and 10:05
                        // give the 10:05 row. Columns are aliased to ID in the outer SELECT so
                        // Dapper can find the split points.
                        string query = @"
    ; WITH T AS (
    SELECT T.TransactionID AS ID
        , T.BusinessDayKey
        , T.BusinessTimeKey
        , T.BusinessTimeExtKey
        , T.LocationID
        , T.RegisterID
        , T.EmployeeID
        , T.Date
        , T.UniqueKey
        , T.Gross
        , T.Net
        , T.Number
        , T.TypeID
        , TR.Body
        , TR.Comment
		, TB.TableID
		, TB.[Name] AS TabName
		, TB.[Number] AS TabNumber
		, TB.Identification
		, TB.ControllerID AS TabControllerID
        , ROW_NUMBER() OVER (PARTITION BY T.BusinessDayKey, T.LocationID, T.Number ORDER BY [Date] DESC) AS RN
    FROM [Transaction].[Transactions] T
    INNER JOIN @TransactionIdentifications TI ON T.BusinessDayKey = TI.BusinessDayKey AND T.LocationID = TI.LocationID AND T.Number = TI.Number
    LEFT JOIN [Transaction].[TransactionReceipts] TR ON T.BusinessDayKey = TR.BusinessDayKey AND T.TransactionID = TR.TransactionID
	LEFT JOIN [EZ360Objects].[TableService].[Tables] TB ON T.TableID = TB.TableID
    WHERE T.TypeID = 1
)
SELECT 
        T.ID
        , T.BusinessDayKey
        , T.BusinessTimeKey
        , T.BusinessTimeExtKey
        , T.Date
        , T.UniqueKey
        , T.Gross
        , T.Net
        , T.Number
        , T.TypeID AS Type
        , T.Body
        , T.Comment
        , T.LocationID AS ID
        , T.RegisterID AS ID
        , T.EmployeeID AS ID
		, T.TableID AS ID
		, T.TabName AS [Name]
		, T.TabNumber AS [Number]
		, T.Identification
		, T.TabControllerID AS ID
FROM T WHERE RN = 1";
                        // splitOn maps the columns in order: Transaction up to Body, Receipt from
                        // Body, then Location, Register, Employee, Table and Controller each from
                        // their own ID column. The column order in the SELECT must match this type
                        // list.
                        return dbConnection.Query<Transaction, Receipt, Location, Register, Employee, Table, Controller, Transaction>(
                                query,
                                (transaction, receipt, location, register, employee, table, controller) =>
                                {
                                    // When the left join finds no receipt row, receipt arrives as
                                    // null, so the back-link is set only for a real receipt.
                                    if (receipt != null)
                                        receipt.ReceiptObject = transaction;
                                    transaction.Location = location;
                                    transaction.Register = register;
                                    transaction.Employee = employee;
                                    // Table comes from a left join and may be null; assigning
                                    // Controller through a null Table would throw, so both are set
                                    // only together.
                                    if (table != null)
                                    {
                                        transaction.Table = table;
                                        transaction.Table.Controller = controller;
                                    }
                                    // The receipt is assigned even when null, so a transaction
                                    // without a receipt has Receipt set to null.
                                    transaction.Receipt = receipt;

                                    return transaction;
                                },
                                new
                                {
                                    TransactionIdentifications = AsTableValuedParameter(identifications, "[Parser].[TransactionIdentifications]")
                                },
                                splitOn: "Body, ID, ID, ID, ID, ID")
                            .AsList();
                    });
            }
        }

        public List<PaymentItem> GetPaymentsForTransaction(int businessDayKey, long transactionId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return queryExecutor.ExecuteOver(
                    connection,
                    dbConnection =>
                    {
                        // Left joins keep every payment row for the transaction even when its
                        // payment or category definition is absent; the order, type, correction
                        // flag and tip come from the transaction payment row itself.
                        string query = @"SELECT TP.BusinessDayKey
            , TP.TransactionID
            , TP.Amount
            , TP.Change
            , TP.PaymentOrder AS [Order]
            , TP.TypeID AS [Type]
            , TP.IsCorrected
            , TP.Tip
            , P.PaymentID AS ID
            , P.PaymentCategoryID
            , P.Name
            , P.DisplayAs
            , C.PaymentCategoryID AS ID
            , C.[Name]
            , C.DisplayAs
            , C.IsCash
            , C.IsCreditCard
    FROM [Transaction].[TransactionPayments] TP
    LEFT JOIN [Transaction].[Payments] P ON TP.PaymentID = P.PaymentID
    LEFT JOIN [Payment].[Categories] C ON P.PaymentCategoryID = C.PaymentCategoryID
    WHERE BusinessDayKey = @BusinessDayKey AND TransactionID = @TransactionID";
                        // splitOn "ID, ID" gives PaymentItem the columns before P.PaymentID,
                        // Payment the columns up to C.PaymentCategoryID, and PaymentCategory the
                        // rest.
                        return dbConnection.Query<PaymentItem, Payment, PaymentCategory, PaymentItem>(query,
                                (paymentItem, payment, category) =>
                                {
                                    // The category is joined through the payment row, so a
                                    // category is present only when the payment is as well.
                                    if (category != null) payment.Category = category;
                                    if (payment != null) paymentItem.Payment = payment;
                                    return paymentItem;
                                },
                                new { BusinessDayKey = businessDayKey, TransactionID = transactionId },
                                splitOn: "ID, ID")
                            .AsList();
                    });
            }
        }

        /// <summary>
        /// Returns the earliest matching sale for the identification, whereas
        /// GetTransactionsAndReceipt keeps the latest one.
        /// </summary>
        public Transaction GetOriginalTransactionInfo(TransactionIdentification identification)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return queryExecutor.ExecuteOver(
                    connection,
                    dbConnection =>
                    {
                        // TOP(1) with ORDER BY [Date] ascending picks the first-dated sale (TypeID
                        // 1) for the day, location and number.
                        string sqlQuery = @"SELECT TOP(1) 
    T.TransactionID AS ID
    , T.BusinessDayKey
    , T.BusinessTimeKey
    , T.BusinessTimeExtKey
    , T.LocationID
    , T.RegisterID
    , T.EmployeeID
    , T.Date AS TransactionDate
    , T.UniqueKey
    , T.Gross
    , T.Net
    , T.Number
    , T.TypeID
   FROM [Transaction].[Transactions] T
WHERE T.BusinessDayKey = @BusinessDayKey AND T.LocationID = @LocationID AND Number = @Number AND TypeID = 1
ORDER BY [Date]
";
                        // FirstOrDefault yields null when no row matches, and that null is
                        // returned to the caller.
                        var transaction = dbConnection
                            .Query<Transaction>(sqlQuery,
                                new
                                {
                                    BusinessDayKey = identification.BusinessDayKey,
                                    LocationID = identification.LocationId,
                                    Number = identification.Number
                                })
                            .FirstOrDefault();

                        return transaction;
                    });
            }
        }

        /// <summary>
        /// Writes Transaction entries from collection to [Transaction].[Transactions] table
        /// </summary>
        /// <param name="transactions">Collection of transactions to write</param>
        private bool WriteTransactionEntries(IEnumerable<Transaction> transactions)
        {
            // Stays null only if the MERGE throws, and in that case the method returns before
            // results is used.
            ICollection<TransactionMergeModel> results = null;
            try
            {
                // The MERGE matches on business day, location, register, unique key, type and
                // number. Matched rows are updated and have AlertStatus reset to 0 and ModifiedBy
                // set to ProcessID, while unmatched rows are inserted with CreatedBy set to
                // ProcessID. OUTPUT returns each affected row's keys and generated TransactionID,
                // and IsNew is 1 for an insert and 0 for an update.
                results = Read<TransactionMergeModel>(@"MERGE INTO
    [Transaction].[Transactions] AS [T]
USING
    @Transactions AS [X]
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
            , [ManagerID] = [X].[ManagerID]
            , [IsVoid] = [X].[IsVoid]
            , [IsRefund] = [X].[IsRefund]
            , [IsCorrected] = [X].[IsCorrected]
            , [IsCustomerSale] = [X].[IsCustomerSale]
            , [IsSuspiciousSystem] = [X].[IsSuspiciousSystem]
            , [SuspiciousFactor] = [X].[SuspiciousFactor]
            , [Gross] = [X].[Gross]
            , [Net] = [X].[Net]
            , [Tax] = [X].[Tax]
            , [Discount] = [X].[Discount]
            , [EmployeeMealCount] = [X].[EmployeeMealCount]
            , [EmployeeMealValue] = [X].[EmployeeMealValue]
            , [CorrectedProductsValue] = [X].[CorrectedProductsValue]
            , [OriginalID] = [X].[OriginalID]
            , [ParentTransactionID] = [X].[ParentTransactionID]
            , [VideoDateTime] = [X].[VideoDateTime]
            , [TableID] = [X].[TableID]
            , [TransactionSplitID] = [X].[TransactionSplitID]
            , [AlertStatus] = 0
            , [ModifiedBy] = @ProcessID
            , [ModifiedOn] = GETUTCDATE()
WHEN NOT MATCHED THEN
    INSERT
    (
        [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [ManagerID]
        , [TypeID]
        , [Date]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [Number]
        , [IsVoid]
        , [IsRefund]
        , [IsCorrected]
        , [IsCustomerSale]
        , [IsSuspiciousSystem]
        , [SuspiciousFactor]
        , [Gross]
        , [Net]
        , [Tax]
        , [Discount]
        , [EmployeeMealCount]
        , [EmployeeMealValue]
        , [CorrectedProductsValue]
        , [UniqueKey]
        , [OriginalID]
        , [ParentTransactionID]
        , [VideoDateTime]
        , [TableID]
        , [TransactionSplitID]
        , [AlertStatus]
        , [CreatedBy]
    )
    VALUES
    (
        [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [ManagerID]
        , [TypeID]
        , [Date]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [Number]
        , [IsVoid]
        , [IsRefund]
        , [IsCorrected]
        , [IsCustomerSale]
        , [IsSuspiciousSystem]
        , [SuspiciousFactor]
        , [Gross]
        , [Net]
        , [Tax]
        , [Discount]
        , [EmployeeMealCount]
        , [EmployeeMealValue]
        , [CorrectedProductsValue]
        , [UniqueKey]
        , [OriginalID]
        , [ParentTransactionID]
        , [VideoDateTime]
        , [TableID]
        , [TransactionSplitID]
        , 0
        , @ProcessID
    )
OUTPUT
    [INSERTED].[TransactionID]
    , [INSERTED].[BusinessDayKey]
    , [INSERTED].[BusinessTimeKey]
    , [INSERTED].[BusinessTimeExtKey]
    , [INSERTED].[LocationID]
    , [INSERTED].[RegisterID]
    , [INSERTED].[UniqueKey]
    , [INSERTED].[TypeID] AS [TransactionType]
--    , CAST([INSERTED].[Number] AS varchar(50)) AS [Number]
    , [INSERTED].[Number]
    , CAST( (
        CASE
            WHEN $ACTION = 'INSERT' THEN 1
            WHEN $ACTION = 'UPDATE' THEN 0
            ELSE 0
        END
    ) AS bit ) AS [IsNew];", SqlParameterFactory.TransactionInsert(ProcessID, transactions));

                // Count() walks the input sequence again just to report how many transactions were
                // sent.
                LogTrace(string.Format("Transactions ({0}) have been written.", transactions.Count()));
            }
            catch (Exception ex)
            {
                LogError(string.Format("Transactions have not been written. Error message: {0}", ex.Message), ex);
                // On failure no IDs have been copied to the transactions and the caching step is
                // skipped.
                return false;
            }

            // Both lists are sorted by the same six key values so that index i in one pairs with
            // index i in the other. Example: inputs for register 2 and register 1 at location 1
            // both end with register 1 first. The pairing holds only while the MERGE output has
            // exactly one row per input transaction with identical key values.
            var orderedTransactionModels = transactions
                .OrderBy(t => t.Location.ID)
                .ThenBy(t => t.Register.ID)
                .ThenBy(t => t.UniqueKey)
                .ThenBy(t => t.BusinessDayKey)
                .ThenBy(t => t.Type)
                .ThenBy(t => t.Number)
                .AsList();
            // Now MergeModels should be in the same order as Transactions are, so we wont need to search for specific
            // Transaction in each foreach loop (because we know that they are in the same order)
            var orderedMergeModels = results
                .OrderBy(t => t.LocationID)
                .ThenBy(t => t.RegisterID)
                .ThenBy(t => t.UniqueKey)
                .ThenBy(t => t.BusinessDayKey)
                .ThenBy(t => t.TransactionType)
                .ThenBy(t => t.Number)
                .AsList();

            // The loop runs over the input count and reads the merge list at the same index.
            for (int i = 0; i < orderedTransactionModels.Count; i++)
            {
                orderedTransactionModels[i].ID = orderedMergeModels[i].TransactionID;
                orderedTransactionModels[i].IsNew = orderedMergeModels[i].IsNew;

                // If not new write down new business day key and new business time ext key
                if (!orderedMergeModels[i].IsNew)
                {
                    // For updated rows the stored BusinessDayKey and BusinessTimeExtKey are copied
                    // back onto the transaction.
                    orderedTransactionModels[i].BusinessDayKey = orderedMergeModels[i].BusinessDayKey;
                    orderedTransactionModels[i].BusinessTimeExtKey = orderedMergeModels[i].BusinessTimeExtKey;
                }
            }

            /**
             * Transaction Definitions and caching
             */
            if (_isCachingEnabled)
            {
                try
                {
                    // This must run after the ID loop, because the callback finds each transaction
                    // by its newly assigned ID. Rows are split at TransactionDefinitionID, and
                    // each DefinitionID is set at once. First throws if no transaction has the
                    // returned ID, and the catch below turns that into false.
                    Read<long, long, long>(@"EXEC [ParserCache].[InsertDefinitions] @TransactionDefinitions;",

                        SqlParameterFactory.TransactionCacheInsert(ProcessID, transactions),
                        "TransactionDefinitionID",
                        (transactionId, definitionId) =>
                        {
                            // Set definitions ID to transactions right away, for unknown ones, readers can cache
                            transactions.First(t => t.ID == transactionId).DefinitionID = definitionId;
                            return definitionId;
                        });
                }
                catch (Exception ex)
                {
                    LogError(string.Format(
                        "Error occurred while inserting transactions' definitions to cache. Error message: {0}",
                        ex.Message), ex);
                    // The transactions have already been merged at this point, so false here means
                    // only the definition step failed.
                    return false;
                }
            }

            // True means the merge succeeded and, when caching is on, definitions were stored.
            return true;
        }

        /// <summary>
        /// Will read actions one time (initialization).
        /// </summary>
        private SortedList<long, TransactionAction> ReadTransactionActions()
        {
            // Read once at initialization and returned as a sorted list.
            var models = new List<TransactionAction>();

            using (var connection = new SqlConnection(ConnectionString))
            {
                // WITH(nolock) reads without taking shared locks, so rows from uncommitted
                // transactions can appear.
                using (var results = connection.ExecuteReader(@"SELECT
    [ActionID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Actions] WITH(nolock)
ORDER BY
    [ActionID] ASC;"))
                {
                    while (results.Read())
                    {
                        long id = results.AsInt64("ActionID");
                        string name = results.AsString("Name");
                        string displayAs = results.AsString("DisplayAs");

                        // Because rows arrive in ascending ActionID order, the lowest ID wins when
                        // names repeat ignoring case. Example: (3, "Void") and (7, "VOID") keep
                        // only ID 3.
                        if (models.None(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)))
                        {
                            models.Add(new TransactionAction()
                            {
                                ID = id,
                                Name = name,
                                DisplayAs = displayAs
                            });
                        }
                    }
                }

                return models.AsSortedList();
            }
        }

        /// <summary>
        /// The query must return the category ID as its first column and the payment columns
        /// starting at ID. Each payment is linked to a category from the already loaded
        /// paymentCategories.
        /// </summary>
        private ConcurrentSortedList<long, Payment> ReadPayments(string sqlQuery, object parameters,
            ConcurrentSortedList<long, PaymentCategory> paymentCategories)
        {
            return Read<long, Payment, Payment>(sqlQuery, parameters, "ID",
                (categoryId, payment) =>
                {
                    // Unlike ReadProductSubcategories, there is no ContainsKey check, so every
                    // category ID returned by the query must already be in paymentCategories.
                    var paymentCategory = paymentCategories[categoryId];
                    payment.Category = paymentCategory;

                    return payment;
                }).AsConcurrentSortedList();
        }

        private ConcurrentSortedList<long, Discount> ReadDiscounts(string sqlQuery, object parameters,
            ConcurrentSortedList<long, DiscountCategory> discountCategories,
            ConcurrentSortedList<long, RegisterModel> registerModels,
            ConcurrentSortedList<long, Brand> brands)
        {
            // splitOn "RegisterModelID, BrandID, ID" means the query returns the category ID
            // first, then RegisterModelID, BrandID, and the discount columns starting at ID. The
            // category, register model and brand lists must already hold every ID returned.
            return Read<long, long, long, Discount, Discount>(sqlQuery, parameters, "RegisterModelID, BrandID, ID",
                (categoryId, modelId, brandId, discount) =>
                {
                    var category = discountCategories[categoryId];
                    var model = registerModels[modelId];
                    var brand = brands[brandId];


                    discount.Brand = brand;
                    discount.RegisterModel = model;
                    discount.Category = category;

                    return discount;
                }).AsConcurrentSortedList();
        }

        private ConcurrentSortedList<long, Product> ReadProducts(string sqlQuery, object parameters,
            ConcurrentSortedList<long, ProductSubCategory> productSubcategories,
            ConcurrentSortedList<long, RegisterModel> registerModels,
            ConcurrentSortedList<long, Brand> brands)
        {
            // Uses the same column layout as ReadDiscounts, with the subcategory ID first, then
            // RegisterModelID, BrandID, and the product columns from ID. Every returned ID must
            // exist in the given lists.
            return Read<long, long, long, Product, Product>(sqlQuery, parameters, "RegisterModelID, BrandID, ID",
                (subcategoryId, modelId, brandId, product) =>
                {
                    var subcategory = productSubcategories[subcategoryId];
                    var model = registerModels[modelId];
                    var brand = brands[brandId];

                    product.SubCategory = subcategory;
                    product.RegisterModel = model;
                    product.Brand = brand;

                    return product;
                }).AsConcurrentSortedList();
        }

        private ConcurrentSortedList<long, ProductSubCategory> ReadProductSubcategories(string sqlQuery,
            object parameters, ConcurrentSortedList<long, ProductCategory> productCategories)
        {
            // A subcategory whose category ID is not in productCategories is still returned, with
            // its Category left as Dapper created it.
            return Read<long, ProductSubCategory, ProductSubCategory>(sqlQuery, parameters, "ID",
                (categoryId, subcategory) =>
                {
                    if (productCategories.ContainsKey(categoryId))
                    {
                        var category = productCategories[categoryId];
                        subcategory.Category = category;
                    }

                    return subcategory;
                }).AsConcurrentSortedList();
        }
    }
}
