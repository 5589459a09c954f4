/*
 * Loads sales reference data from SQL Server into a shared repository object, looks up single
 * taxes, payments, products and discounts by ID, and writes cash operations and location-product
 * pairs. UpdateRepository runs every read first and only then adds the results to the repository,
 * parents before children. Writing cash operations merges the transaction rows, copies the
 * database IDs back onto the objects by pairing two sorted lists, merges any receipts, and then
 * writes the payments. The entry, receipt and location-product writes catch exceptions, log them
 * and return false.
 */
using Dapper;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Dictionaries;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Taxes;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
        /// <summary>
        /// Holds the cache connection string exactly as passed to the constructor; no check is made
        /// for null or empty.
        /// </summary>
        private string _cacheConnectionString;
        private bool _isCachingEnabled;

        /// <summary>
        /// Hands the fixed name "Sales" and the timeout and retry settings to DbContext, and keeps
        /// the two cache arguments in this class.
        /// </summary>
        public SalesDbContext(long processID, string connectionString, string cacheConnectionString, bool cacheEnabled, int commandTimeout, int commandTimeoutInterval, Objects.Parsers.ParserType parserType, int databaseConnectionTries, int delayAfterDatabaseError)
            : base(processID, connectionString, commandTimeout, commandTimeoutInterval, parserType, "Sales", databaseConnectionTries, delayAfterDatabaseError)
        {
            _isCachingEnabled = cacheEnabled;
            _cacheConnectionString = cacheConnectionString;
        }

        /// <summary>
        /// Every query runs before anything is added to the repository's collections, so an
        /// exception from any read leaves them as they were. The sale tags are the one exception,
        /// since they are stored as soon as they are read.
        /// </summary>
        public void UpdateRepository(Objects.Repository repository)
        {
            LogInformation("Repository is being updated.");

            var locations = repository.Locations;  // creates list in the repository

            var registerModels = repository.RegisterModels;
            var brands = repository.Brands;

            // Picks the register model whose Name equals the ParserType name, ignoring case.
            // Projecting to an anonymous type makes the result a reference, so FirstOrDefault
            // yields null when nothing matches and the check below can see it.
            var registerModel = registerModels.Where(r => r.Value.Name.Equals(ParserType.ToString(), StringComparison.OrdinalIgnoreCase)).Select( p => new { Key = p.Key, Value = p.Value }).FirstOrDefault();

            if (registerModel == null)
            {
                // Thrown before any query runs, so an unmatched parser type changes nothing.
                throw new NotSupportedException("Unknown parser type at repository update.");
            }

            var saleTags = Read<TagContent>(@"SELECT
    [ReceiptTagID] AS [ID]
    , [Name]
    , [Value]
FROM
    [Transaction].[ReceiptTags] WITH(nolock)
ORDER BY 
    [ReceiptTagID] ASC;", null).AsConcurrentSortedList();
            // Set right after the read, so it is already replaced even if a later query in this
            // method throws.
            repository.DictionaryStorage.LanguageDictionaryStorageFactory.saleTags = saleTags;
            LogInformation($"Sale tags: {saleTags.Count}");


            // The categories read here are passed to the subcategory read, and the subcategories
            // to the product read. Each level is handed its parent set together with the parent ID
            // column it selects.
            var productCategories = ReadBrandProductCategories(@"SELECT
    [BrandID]
    , [CategoryID] AS [ID]
    , [Name] 
FROM
    [Product].[Categories] WITH(nolock)", null, brands);
            LogInformation($"Product categories: {productCategories.Count}");

            // Receives the categories read just above, not the repository's copy, because nothing
            // has been added to the repository yet.
            var productSubCategories = ReadProductSubcategories(@"SELECT
    [CategoryID]
    , [SubcategoryID] AS [ID]
    , [Name]
FROM
    [Product].[Subcategories] WITH(nolock)
ORDER BY
    [SubcategoryID] ASC;", null, productCategories);
            LogInformation($"Product subcategories: {productSubCategories.Count}");

            // Only products for the matched register model are read. ISNULL turns NULL flags into
            // 0, and IsModifier comes back under the name IsQualifier.
            var products = ReadProducts(@"
SELECT
    [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [ProductID] AS [ID]
    , [PLU]
    , [Name]
    , [DisplayAs]
    --, ISNULL( [IsUnit], 0 ) AS [IsUnit]
    --, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsQualifier]
FROM
    [Product].[Products] WITH(nolock)
WHERE
    [RegisterModelID] = @RegisterModelID ", SqlParameterFactory.RegisterModelId( registerModel.Key ), productSubCategories, registerModels, brands);
            LogInformation($"Products: {products.Count}");


            // Sorted by ID and passed to the discount read so that each discount's CategoryID can
            // be matched against these categories.
            var discountCategories = Read<DiscountCategory>(@"SELECT
    [CategoryID] AS [ID]
    , [Name]
FROM
    [Discount].[Categories] WITH(nolock)
ORDER BY
    [CategoryID] ASC", null).AsConcurrentSortedList();
            LogInformation($"Discount categories: {discountCategories.Count}");

            // Filtered on the same register model key as the products; the two flag columns
            // default to 0 when NULL.
            var discounts = ReadDiscounts(@"SELECT
    [CategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [DiscountID] AS [ID]
    , [Name]
    , [DisplayAs]
    , ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
    [Discount].[Discounts] WITH(nolock)
WHERE
    [RegisterModelID] = @RegisterModelID", SqlParameterFactory.RegisterModelId(registerModel.Key), discountCategories, registerModels, brands);
            LogInformation($"Discounts: {discounts.Count}");


            // Read with the IsCash and IsCreditCard columns, then passed to the payment read so
            // each payment's category can be matched.
            var paymentCategories = Read<PaymentCategory>(@"SELECT
    [PaymentCategoryID] AS [ID]
    , [Name]
    , [DisplayAs]
    , [IsCash]
    , [IsCreditCard]
FROM
    [Payment].[Categories] WITH(nolock)
ORDER BY
    [PaymentCategoryID] ASC;", null).AsConcurrentSortedList();
            LogInformation($"Payment categories: {paymentCategories.Count}");

            // Unlike products and discounts, payments are not filtered by register model; every
            // row is read. PaymentCategoryID is renamed to CategoryID so the category lookup can
            // use it.
            var payments = ReadPayments(@"SELECT
    [PaymentCategoryID] AS [CategoryID]
    , [PaymentID] AS [ID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Payments] WITH(nolock)
ORDER BY
    [PaymentID] ASC;", null, paymentCategories);
            LogInformation($"Payments: {payments.Count}");


            // Reads every tax row in ID order; taxes do not depend on any other set.
            var taxes = Read<Tax>(@"SELECT
    [TaxID] AS [ID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Taxes] WITH(nolock)
ORDER BY
    [TaxID] ASC;", null).AsConcurrentSortedList();
            LogInformation($"Taxes: {taxes.Count}");


            // Reads the actions through a helper that takes no query or parameter from this
            // method.
            var actions = ReadTransactionActions();
            LogInformation($"Actions: {actions.Count}");

            // -----------------------------------------------------

            actions.ForEach(a => repository.Actions.Add(a.Key, a.Value));

            // -----------------------------------------------------

            productCategories.ForEach(c => repository.ProductCategories.Add(c.Key, c.Value));
            // Parent-first order again: categories, then subcategories, then products, as with the
            // discounts below.
            productSubCategories.ForEach(s => repository.ProductSubcategories.Add(s.Key, s.Value));
            products.ForEach(p => repository.Products.Add(p.Key, p.Value));

            // -----------------------------------------------------

            discountCategories.ForEach(c => repository.DiscountCategories.Add(c.Key, c.Value));
            discounts.ForEach(d => repository.Discounts.Add(d.Key, d.Value)); // Discount categories must be in the repository BEFORE the discounts are being added.

            // -----------------------------------------------------

            paymentCategories.ForEach(c => repository.PaymentCategories.Add(c.Key, c.Value));
            payments.ForEach(pt => repository.Payments.Add(pt.Key, pt.Value));

            // -----------------------------------------------------

            taxes.ForEach(tt => repository.Taxes.Add(tt.Key, tt.Value));

            // -----------------------------------------------------

            LogInformation("Repository has been updated.");
        }

        internal Tax GetTaxById(Objects.Repository repository, long key, DBOption option)
        {
            const string q = @"SELECT
    [TaxID] AS [ID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Taxes] WITH(nolock)
WHERE
    [TaxID] IN
    (
        SELECT [ID] FROM @Keys
    )
ORDER BY
    [TaxID] ASC;";

            return ReadSingle<Tax>(q, SqlParameterFactory.ObjectsByIds(base.ProcessID, new[] { key }));
        }

        public Payment GetPaymentById(Objects.Repository repository, long key, DBOption option)
        {
            const string q =
                @"SELECT
    [PaymentCategoryID] AS [CategoryID]
    , [PaymentID] AS [ID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Payments] WITH(nolock)
WHERE
    [PaymentID] IN
    (
        SELECT [ID] FROM @Keys
    )
ORDER BY
    [PaymentID] ASC;";

            // Payments are linked to the repository's payment categories, so those must already be
            // loaded. First throws InvalidOperationException when no payment has this ID.
            return ReadPayments(q, SqlParameterFactory.ObjectsByIds(base.ProcessID, new[] { key }), repository.PaymentCategories).Values.First();
        }

        public Product GetProductById(Objects.Repository repository, long key, DBOption option)
        {
            const string q =
                (
                    @"
SELECT
    [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [ProductID] AS [ID]
    , [PLU]
    , [Name]
    , [DisplayAs]
    --, ISNULL( [IsUnit], 0 ) AS [IsUnit]
    --, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsQualifier]
FROM
    [Product].[Products] WITH(nolock)
WHERE
    [ProductID] IN
    (
        SELECT [ID] FROM @Keys
    );"
                );

            // Links the product to the repository's subcategories, register models and brands.
            // FirstOrDefault returns null when no product has this ID.
            return ReadProducts(q, SqlParameterFactory.ObjectsByIds(base.ProcessID, new[] { key }), repository.ProductSubcategories, repository.RegisterModels, repository.Brands).Values.FirstOrDefault();
        }

        public Discount GetDiscountByIds(Objects.Repository repository, long key, DBOption option)
        {
            const string q =
                (
                    @"SELECT
    [CategoryID]
    , [RegisterModelID]
    , [BrandID]
    , [DiscountID] AS [ID]
    , [Name]
    , [DisplayAs]
    , ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
    [Discount].[Discounts] WITH(nolock)
WHERE
    [DiscountID] IN
    (
        SELECT [ID] FROM @Keys
    )
ORDER BY
    [DiscountID] ASC;"
                );

            // Links the discount to the repository's discount categories, register models and
            // brands, and returns null when the ID is not found.
            return ReadDiscounts(q, SqlParameterFactory.ObjectsByIds(base.ProcessID, new[] { key }), repository.DiscountCategories, repository.RegisterModels, repository.Brands).Values.FirstOrDefault();
        }

        public bool WriteCashOperations(ICollection<CashOperation> cashOperations)
        {
            // A failed entry or receipt merge returns false before any payment is written. The bool
            // result of the payment write is ignored.
            if (!WriteCashOperationEntries(cashOperations))
            {
                return false;
            }

            // Runs only after WriteCashOperationEntries has copied transaction IDs onto the
            // operations. Payments from all operations are flattened into one list.
            var payments = cashOperations.SelectMany(t => t.Payments).AsList();
            WriteCashOperationPayments(payments);

            return true;
        }

        private bool WriteCashOperationEntries(ICollection<CashOperation> cashOperations)
        {
            // Matches on six keys. A match updates the existing row, and no match inserts a new
            // one. Both branches store Net as Gross and 0 as Tax. OUTPUT returns one row per
            // merged row, with IsNew set to 1 for an insert and 0 for an update.
            const string cashOperationMerge = @"MERGE INTO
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

            // Keyed on BusinessDayKey and TransactionID, and run only after the transaction merge
            // has placed the transaction IDs on the cash operations.
            const string cashOperationReceiptMerge = @"MERGE INTO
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

            ICollection<CashOperationsMergeModel> entries = null;
            try
            {
                // Read rather than Execute, because the MERGE returns rows through its OUTPUT
                // clause.
                entries = Read<CashOperationsMergeModel>(cashOperationMerge, SqlParameterFactory.CashOperationsInsert(ProcessID, cashOperations));
                LogTrace($"New cashoperations ({cashOperations.Count}) have been written.");
            }
            catch (Exception ex)
            {
                LogError($"New cashoperations have not been written. Error message: {ex.Message}", ex);
                // Returns before any IDs are copied back or any receipts are written.
                return false;
            }

            //match cashOperations and merge results
            var cash = cashOperations
                .OrderBy(c => c.Location.ID)
                .ThenBy(c => c.Register.ID)
                .ThenBy(c => c.UniqueKey)
                .ThenBy(c => c.BusinessDayKey)
                .ThenBy(c => c.Number.ToString())
                .AsList();
            // Both lists are sorted on the same keys (location, register, unique key, business
            // day, number) so that item i of one pairs with item i of the other. This holds only
            // if the merge returns exactly one row per cash operation and no two operations share
            // those keys.
            var entrymodels = entries
                .OrderBy(c => c.LocationID)
                .ThenBy(c => c.RegisterID)
                .ThenBy(c => c.UniqueKey)
                .ThenBy(c => c.BusinessDayKey)
                .ThenBy(c => c.Number)
                .AsList();

            // Walks cash by index and reads entrymodels at the same index. If the merge returns
            // fewer rows than there are operations, the indexing throws
            // ArgumentOutOfRangeException.
            for (int i = 0; i < cash.Count; i++)
            {
                cash[i].ID = entrymodels[i].TransactionID;
                cash[i].IsNew = entrymodels[i].IsNew;
                // For an updated row, the MERGE does not change BusinessTimeKey, so OUTPUT returns
                // the stored value and that value overwrites the one on the object.
                cash[i].BusinessTimeKey = entrymodels[i].BusinessTimeKey;
            }

            // Only operations that carry a receipt take part; the rest are skipped.
            var cashReceipts = cashOperations.Where(w => w.Receipt != null).Select(t => t.Receipt).AsList();

            // With no receipts, the merge is not sent at all and the method returns true.
            if (cashReceipts.Any())
            {
                try
                {
                    Execute(cashOperationReceiptMerge, SqlParameterFactory.ReceiptInsert(ProcessID, cashReceipts));
                    LogTrace($"New cash operations' receipts ({cashReceipts.Count}) have been written.");
                }
                catch (Exception ex)
                {
                    LogError($"New cash operations' receipts have not been written. Error message: {ex.Message}", ex);
                    // By this point the transaction rows have already been merged and their IDs
                    // set on the objects.
                    return false;
                }
            }

            return true;
        }

        public bool WriteLocationProducts(ICollection<LocationProduct> locationProducts)
        {
            // The LEFT JOIN with IS NULL inserts only pairs not already in the table. A pair that
            // appears twice in the input is not checked against itself.
            const string locationProductInsert = @"
INSERT INTO
    [Product].[LocationProducts]
    (
        [ProductID]
        , [LocationID]
        , [CreatedBy]
    )
SELECT
    [T].[ProductID]
    , [T].[LocationID]
    , @ProcessID
FROM
    @LocationProducts AS [T]
        LEFT JOIN
            [Product].[LocationProducts] AS [LP] WITH(nolock)
                ON [LP].[ProductID] = [T].[ProductID]
                    AND
                    [LP].[LocationID] = [T].[LocationID]
WHERE
    [LP].[LocationProductID] IS NULL;
";

            try
            {
                Execute(locationProductInsert, SqlParameterFactory.LocationProductsInsert(base.ProcessID, locationProducts));
                // Logs the count of pairs passed in, not the number of rows actually inserted.
                LogTrace($"New location-product pairs ({locationProducts.Count}) have been written.");

                return true;
            }
            catch (Exception ex)
            {
                LogError($"New location-product pairs have not been written. Error message: {ex.Message}", ex);
                return false;
            }
        }
    }
}
