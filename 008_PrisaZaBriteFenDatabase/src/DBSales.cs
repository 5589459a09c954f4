/*
 * Loads and saves point-of-sale data in a SQL Server sales database. One loader fills a Repository
 * with catalog rows and links products, discounts and payments to the repository's locations. A
 * type switch writes catalog lists with MERGE statements that return row IDs, and writes location
 * links and actions with insert statements. Transactions are upserted first. Their child rows then
 * follow in a fixed order: products in four passes, then discounts, taxes, payments, corrected
 * items, receipts, actions and properties. These go either to the sales tables or, when caching is
 * on, to stored procedures on a second connection. A single sale transaction can also be read back
 * with its items.
 */
namespace PrisaZa.BriteFen.Database {
    using PrisaZa.BriteFen.Objects;
    using PrisaZa.BriteFen.Objects.Actions;
    using PrisaZa.BriteFen.Objects.CashOperations;
    using PrisaZa.BriteFen.Objects.Discounts;
    using PrisaZa.BriteFen.Objects.Dictionaries;
    using PrisaZa.BriteFen.Objects.Locations;
    using PrisaZa.BriteFen.Objects.Parsers;
    using PrisaZa.BriteFen.Objects.Payments;
    using PrisaZa.BriteFen.Objects.Products;
    using PrisaZa.BriteFen.Objects.Receipts;
    using PrisaZa.BriteFen.Objects.Taxes;
    using PrisaZa.BriteFen.Objects.Transactions;

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Derives from DB and calls the helpers ReadList, ReadCollection, Read, Write, Execute and
    /// UpdateCollection. FACTORY builds or updates objects from rows and PARAMS builds the
    /// parameter sets. The class itself only supplies SQL text, parameter sets, the order of calls
    /// and a log line around each step.
    /// </summary>
    public class DBSales : DB {

        /// <summary>
        /// Progress is logged after every 500000th link in the location-link loops of
        /// UpdateRepository. For 1,200,000 product links the loop logs at 500000 and 1000000, then
        /// once more with 1200000/1200000 when it ends.
        /// </summary>
        private const int LocationProductsLogInformationInterval = 500000;
        private const int LocationDiscountsLogInformationInterval = 500000;
        private const int LocationPaymentsLogInformationInterval = 500000;

        /// <summary>
        /// Runtime class name, set once in the constructor and put in front of every log message.
        /// Because GetType is used, a subclass logs under its own name.
        /// </summary>
        private string type;

        /// <summary>
        /// Connection string of the cache database. It is passed to Write and Execute only on the
        /// branches guarded by isCachingEnabled.
        /// </summary>
        private readonly string cacheConnectionString;
        /// <summary>
        /// Chooses between two write paths in WriteTransactions. When true, child rows go to stored
        /// procedures on the cache connection and existing child rows are not deleted first. When
        /// false, old child rows of matched transactions are deleted and new ones are inserted
        /// straight into the sales tables. Receipts and transaction properties go to the main
        /// connection either way.
        /// </summary>
        private readonly bool isCachingEnabled;

        /// <summary>
        /// All but the last two arguments go to the DB base class unchanged. The caching flag and
        /// the cache connection string are kept here and read only by WriteTransactions.
        /// </summary>
        public DBSales( DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType
            , bool isCachingEnabled, string cacheConnectionString ) : base( id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType ) {
            this.type = this.GetType().Name;
            this.isCachingEnabled = isCachingEnabled;
            this.cacheConnectionString = cacheConnectionString;
        }

        /// <summary>
        /// Loads catalog data for the locations already in the repository and wires the pieces
        /// together. Items are read parents first, because each ReadList call is given the maps
        /// read before it to resolve foreign keys. The location-link rows are then walked to add
        /// products, discounts and payments to each location. Only after that are the local maps
        /// copied into the repository's own maps.
        /// </summary>
        public void UpdateRepository( Repository repository, ParserType parserType ) {

            logger.Information( $"{this.type}: Repository is being updated.", this.ParserType, this.ProcessID );

            var locations = repository.Locations;
            var registerModels = repository.RegisterModels;
            var brands = repository.Brands;

            // Sale tags are not filtered by location. The list replaces whatever the dictionary
            // factory held before, while the other maps are added into.
            repository.DictionaryStorage.LanguageDictionaryStorageFactory.saleTags = this.ReadList<TagContent>( FACTORY.Create<TagContent>
                , "SELECT\n    [ReceiptTagID] AS [ID]\n    , [Name]\t\n    , [Value]\nFROM\n\t[Transaction].[ReceiptTags] WITH(nolock)\nORDER BY \n    [ReceiptTagID] ASC;"
                );
            logger.Information( $@"{this.type}: Sale tags: {repository.DictionaryStorage.LanguageDictionaryStorageFactory.saleTags.Count}", this.ParserType, this.ProcessID );

            // Categories are created with the repository's brands so each row's BrandID can be
            // resolved. Subcategories then get these categories and products get the
            // subcategories, so this order of reads must be kept.
            var productCategories = this.ReadList<ProductCategory, Brand>( FACTORY.Create<ProductCategory, Brand>
                , "SELECT\n\t[CategoryID]\n    , [Name]\n    , [BrandID]\nFROM\n\t[Product].[Categories] WITH(nolock)", repository.Brands
                );
            logger.Information( $@"{this.type}: Product categories: {productCategories.Count}", this.ParserType, this.ProcessID );

            // Subcategories resolve their CategoryID against the categories map read just above,
            // which is why the category read must come first.
            var productSubCategories = this.ReadList<ProductSubCategory, ProductCategory>( FACTORY.Create<ProductSubCategory, ProductCategory>
                , "SELECT\n\t[SubcategoryID]\n    , [Name]\n\t, [CategoryID]\nFROM\n\t[Product].[Subcategories] WITH(nolock)\nORDER BY\n    [SubcategoryID] ASC;"
                , productCategories
                );
            logger.Information( $@"{this.type}: Product subcategories: {productSubCategories.Count}", this.ParserType, this.ProcessID );

            // Only products linked to at least one of the repository's locations are read: the IN
            // subquery joins LocationProducts to the @Keys table built from locations.Keys. The
            // link query further down uses the same key set, so the links it returns name products
            // read here. The indexed lookup in the linking loop depends on that.
            var products = this.ReadList<Product, ProductSubCategory, RegisterModel, Brand>( FACTORY.Create<Product, ProductSubCategory, RegisterModel, Brand>
                , @"
SELECT
	[ProductID] AS [ID]
	, [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [PLU]
	, [Name]
	, [DisplayAs]
	--, ISNULL( [IsUnit], 0 ) AS [IsUnit]
	--, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsModifier]
FROM
	[Product].[Products] WITH(nolock)
WHERE
	[ProductID] IN
	(
        SELECT
			[LP].[ProductID]
		FROM
			[Product].[LocationProducts] AS [LP] WITH(nolock)
				INNER JOIN @Keys AS [T]
					ON [LP].[LocationID] = [T].[ID]
	)
--ORDER BY
 --   [ProductID] ASC;"
                , productSubCategories, registerModels, brands
                , PARAMS.Prepare( this.ProcessID, locations.Keys )
                );
            logger.Information( $"{this.type}: Products: {products.Count}", this.ParserType, this.ProcessID );

            // Discount categories are read in full, without a location filter, because discounts
            // resolve their CategoryID from this map.
            var discountCategories = this.ReadList<DiscountCategory>( FACTORY.Create<DiscountCategory>
                , "SELECT\n\t[CategoryID]\n    , [Name]\nFROM\n\t[Discount].[Categories] WITH(nolock)\nORDER BY\n    [CategoryID] ASC"
                );
            logger.Information( $"{this.type}: Discount categories: {discountCategories.Count}", this.ParserType, this.ProcessID );

            // Discounts are limited to those linked to the repository's locations through the same
            // @Keys join used for products. Category, register model and brand are resolved from
            // the maps passed in.
            var discounts = this.ReadList<Discount, DiscountCategory, RegisterModel, Brand>( FACTORY.Create<Discount, DiscountCategory, RegisterModel, Brand>
                , @"SELECT
	[DiscountID]
	, [CategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [Name]
	, [DisplayAs]
	, ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
	[Discount].[Discounts] WITH(nolock)
WHERE
	[DiscountID] IN
	(
		SELECT
			[DiscountID]
		FROM
			[Discount].[LocationDiscounts] AS [LP] WITH(nolock)
		        INNER JOIN @Keys AS [T]
					ON [LP].[LocationID] = [T].[ID]
	)
ORDER BY
    [DiscountID] ASC;"
                , discountCategories, registerModels, brands
                , PARAMS.Prepare( this.ProcessID, locations.Keys )
                );
            logger.Information( $"{this.type}: Discounts: {discounts.Count}", this.ParserType, this.ProcessID );

            // Payment categories are read in full, with their cash and credit-card flags, so that
            // payments can resolve their category.
            var paymentCategories = this.ReadList<PaymentCategory>( FACTORY.Create<PaymentCategory>
                , "SELECT\n\t[PaymentCategoryID] AS [ID]\n\t, [Name]\n\t, [DisplayAs]\n    , [IsCash]\n\t, [IsCreditCard]\nFROM\n\t[Payment].[Categories] WITH(nolock)\nORDER BY\n\t[PaymentCategoryID] ASC;"
                );
            logger.Information( $"{this.type}: Payment categories: {paymentCategories.Count}", this.ParserType, this.ProcessID );

            // Payments are all read without a location filter, and PaymentCategoryID comes back
            // under the name CategoryID. Only the payment links further down are limited by
            // location.
            var payments = this.ReadList<Payment, PaymentCategory>( FACTORY.Create<Payment, PaymentCategory>
                , "SELECT\n\t[PaymentID] AS [ID]\n    , [PaymentCategoryID] AS [CategoryID]\n\t, [Name]\n    , [DisplayAs]\nFROM\n\t[Transaction].[Payments] WITH(nolock)\nORDER BY\n\t[PaymentID] ASC;"
                , paymentCategories
                );
            logger.Information( $"{this.type}: Payments: {payments.Count}", this.ParserType, this.ProcessID );

            // Taxes and, next, actions have no parent maps and no location filter; each is read in
            // full and later copied into the repository.
            var taxes = this.ReadList<Tax>( FACTORY.Create<Tax>
                , "SELECT\n\t[TaxID] AS [ID]\n\t, [Name]\n    , [DisplayAs]\nFROM\n\t[Transaction].[Taxes] WITH(nolock)\nORDER BY\n    [TaxID] ASC;"
                );
            logger.Information( $"{this.type}: Taxes: {taxes.Count}", this.ParserType, this.ProcessID );

            var actions = this.ReadList<TransactionAction>( FACTORY.Create<TransactionAction>
                , "SELECT\n    [ActionID]\n    , [Name]\n    , [DisplayAs]\nFROM\n    [Transaction].[Actions] WITH(nolock)\nORDER BY\n    [ActionID] ASC;"
                );
            logger.Information( $"{this.type}: Actions: {actions.Count}", this.ParserType, this.ProcessID );

            // ReadCollection returns the raw link rows, one per location and product, limited to
            // the repository's locations through the @Keys join. They are not stored in the
            // repository but only used below to fill each location's Products.
            var locationProducts = this.ReadCollection<LocationProduct>( FACTORY.Create<LocationProduct>
                , @"
SELECT
	[LocationID]
	, [ProductID]
FROM
	[Product].[LocationProducts] AS [LP] WITH(nolock)
        INNER JOIN @Keys AS [T]
		    ON [LP].[LocationID] = [T].[ID];
"
				, PARAMS.Prepare( this.ProcessID, locations.Keys )
                );
            logger.Information( $"{this.type}: Location-Products: {locationProducts.Count()}", this.ParserType, this.ProcessID );

            // Discount links are read the same way, keyed by the repository's locations, and are
            // used only to fill each location's Discounts.
            var locationDiscounts = this.ReadCollection<LocationDiscount>( FACTORY.Create<LocationDiscount>
                , @"SELECT
	[LocationID]
	, [DiscountID]
FROM
	[Discount].[LocationDiscounts] AS [LD] WITH(nolock)
        INNER JOIN @Keys AS [T]
		    ON [LD].[LocationID] = [T].[ID];
--WHERE
--	[LocationID] IN
--	(
--		SELECT [ID] FROM @Keys
--	)"
				, PARAMS.Prepare( this.ProcessID, locations.Keys )
                );
            logger.Information( $"{this.type}: Location-Discounts: {locationDiscounts.Count()}", this.ParserType, this.ProcessID );

            // Payment links are read the same way and are used only to fill each location's
            // Payments.
            var locationPayments = this.ReadCollection<LocationPayment>( FACTORY.Create<LocationPayment>
                , @"SELECT
	[LocationID]
	, [PaymentID]
FROM
	[Payment].[LocationPayments] AS [LD] WITH(nolock)
        INNER JOIN @Keys AS [T]
		    ON [LD].[LocationID] = [T].[ID];
--WHERE
--	[LocationID] IN
--	(
--		SELECT [ID] FROM @Keys
--	)"
				, PARAMS.Prepare( this.ProcessID, locations.Keys )
                );
            logger.Information( $"{this.type}: Location-Payments: {locationPayments.Count()}", this.ParserType, this.ProcessID );

            // Each link adds the shared Product object to its location, so a product read once can
            // appear in many locations' lists. The Any check skips both the loop and its final
            // progress line when there are no links.
            if ( locationProducts.Any() ) {
                var x = 0;
                foreach ( var locationProduct in locationProducts ) {
                    // ++x counts links from 1, so the first progress line comes at the 500000th
                    // link and not at the first.
                    if ( ++x % LocationProductsLogInformationInterval == 0 ) {
                        logger.Information( $"{this.type}: Location-Products: {x}/{locationProducts.Count()}", this.ParserType, this.ProcessID );
                    }
                    // The ProductID comes from a link row limited by the same keys as the product
                    // query, so it names a product read above. The LocationID came from
                    // locations.Keys through @Keys, so the location lookup finds an entry as well.
                    var product = products[locationProduct.ProductID];
                    locations[locationProduct.LocationID].Products.Add( product );
                }
                logger.Information( $"{this.type}: Location-Products: {x}/{locationProducts.Count()}", this.ParserType, this.ProcessID );
            }

            if ( locationDiscounts.Any() ) {
                var x = 0;
                foreach ( var locationDiscount in locationDiscounts ) {
                    if ( ++x % LocationDiscountsLogInformationInterval == 0 ) {
                        logger.Information( $"{this.type}: Location-Discounts: {x}/{locationDiscounts.Count()}", this.ParserType, this.ProcessID );
                    }
                    // Same pattern for discounts: the discount query was limited by the same
                    // location keys, so each link's DiscountID points at a discount read above.
                    var discount = discounts[locationDiscount.DiscountID];
                    locations[locationDiscount.LocationID].Discounts.Add( discount );
                }
                logger.Information( $"{this.type}: Location-Discounts: {x}/{locationDiscounts.Count()}", this.ParserType, this.ProcessID );
            }

            if ( locationPayments.Any() ) {
                var x = 0;
                foreach ( var locationPayment in locationPayments ) {
                    if ( ++x % LocationPaymentsLogInformationInterval == 0 ) {
                        logger.Information( $"{this.type}: Location-Payments: {x}/{locationPayments.Count()}", this.ParserType, this.ProcessID );
                    }
                    // Payments were read without a location filter, so any PaymentID found in a
                    // link is in the payments map, whatever location it belongs to.
                    var payment = payments[locationPayment.PaymentID];
                    locations[locationPayment.LocationID].Payments.Add( payment );
                }
                logger.Information( $"{this.type}: Location-Payments: {x}/{locationPayments.Count()}", this.ParserType, this.ProcessID );
            }

            // The local maps are copied into the repository only after the location links are
            // wired. Add is used, so entries are put into the repository maps rather than the maps
            // being replaced, as happened to the sale tags.
            productCategories.ForEach( c => {
                repository.ProductCategories.Add( c.Key, c.Value );
            } );

            productSubCategories.ForEach( s => {
                repository.ProductSubcategories.Add( s.Key, s.Value );
            } );

            products.ForEach( p => {
                repository.Products.Add( p.Key, p.Value );
            } );

            discountCategories.ForEach( c => {
                repository.DiscountCategories.Add( c.Key, c.Value );
            } );

            discounts.ForEach( d => {
                repository.Discounts.Add( d.Key, d.Value );
            } );

            paymentCategories.ForEach( c => {
                repository.PaymentCategories.Add( c.Key, c.Value );
            } );

            payments.ForEach( pt => {
                repository.Payments.Add( pt.Key, pt.Value );
            } );

            taxes.ForEach( tt => {
                repository.Taxes.Add( tt.Key, tt.Value );
            } );

            actions.ForEach( a => {
                repository.Actions.Add( a.Key, a.Value );
            } );

            logger.Information( $"{this.type}: Repository has been updated.", this.ParserType, this.ProcessID );
        }

        /// <summary>
        /// Writes a list to the table that matches its runtime element type and returns whether the
        /// write succeeded. Catalog lists use MERGE with OUTPUT, so the database returns the row ID
        /// of every item, whether newly inserted or already present; those rows go to Write with
        /// FACTORY.Update and the list. Link lists and actions use plain inserts that return no
        /// rows. Transactions and cash operations go to their own multi-step writers.
        /// </summary>
        public bool Write<T>( IEnumerable<T> list ) where T : DBObject {

            var result = false;

            // The switch tests the list object's runtime type, not T, and tries the cases top to
            // bottom. IEnumerable<> is covariant, so a list whose element type derives from an
            // earlier case's type is caught by that earlier case; keep this in mind when adding
            // cases.
            switch ( list ) {

                // Transactions need a header write followed by many child writes, so they are
                // handled in WriteTransactions.
                case IEnumerable<Transaction> transactions:
                    result = this.WriteTransactions( transactions );
                    break;

                // Subcategories match on Name and CategoryID. The matched branch sets ModifiedBy
                // to its own value, so the row does not change, but because it is touched the
                // OUTPUT clause still returns its SubcategoryID. New rows store UPPER(Name) as
                // Name and the name as sent as DisplayAs, with @ProcessID as CreatedBy.
                case IEnumerable<ProductSubCategory> subcategories:
                    result = this.Write<ProductSubCategory>( FACTORY.Update<ProductSubCategory>
                        , "MERGE INTO\n\t[Product].[Subcategories] AS [C]\nUSING \n\t@Subcategories AS [T]\nON\n\t[C].[Name] = [T].[Name]\n    AND\t\n    [C].[CategoryID] = [T].[CategoryID]\nWHEN MATCHED THEN\n\tUPDATE\n        SET [ModifiedBy] = [C].[ModifiedBy]\nWHEN NOT MATCHED THEN\n\tINSERT \n    ( \n        [Name]\n        , [DisplayAs]\n        , [CategoryID]\n        , [CreatedBy]\n    )\n\tVALUES \n    ( \n        UPPER( [T].[Name] )\n        , [T].[Name]\n        , [T].[CategoryID]\n        , @ProcessID\n    )\nOUTPUT\n\t[INSERTED].[SubcategoryID]\n\t, [INSERTED].[Name]\n\t, [INSERTED].[CategoryID];"
                        , PARAMS.Prepare( this.ProcessID, subcategories )
                        , subcategories
                        );

                    // On success the trace line counts the list with Count(), which enumerates it
                    // once more. A failure is only logged here, and false goes back to the caller.
                    if ( result ) {
                        logger.Trace( $"{this.type}: New products' subcategories ({subcategories.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New products' subcategories have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Categories follow the same MERGE pattern, keyed on Name and BrandID, so the same
                // name under two brands gives two rows. The no-op update again makes matched rows
                // appear in the OUTPUT.
                case IEnumerable<ProductCategory> categories:
                    result = this.Write<ProductCategory>( FACTORY.Update<ProductCategory>
                        , "MERGE INTO\n\t[Product].[Categories] AS [C]\nUSING \n\t@Categories AS [T]\nON\n\t[C].[Name] = [T].[Name]\n    AND\n    [C].[BrandID] = [T].[BrandID]\nWHEN MATCHED THEN\n\tUPDATE\n        SET [ModifiedBy] = [C].[ModifiedBy]\nWHEN NOT MATCHED THEN\n\tINSERT \n    ( \n        [Name]\n        , [DisplayAs]\n        , [BrandID]\n        , [CreatedBy]\n    )\n\tVALUES \n    ( \n        UPPER( [T].[Name] )\n        , [T].[Name]\n        , [T].[BrandID]\n        , @ProcessID\n    )\nOUTPUT\n\t[INSERTED].[CategoryID]\n\t, [INSERTED].[Name]\n    , [INSERTED].[BrandID];"
                        , PARAMS.Prepare( this.ProcessID, categories )
                        , categories
                        );

                    if ( result ) {
                        logger.Trace( $"{this.type}: New products' categories ({categories.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New products' categories have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Products match on six columns: PLU, SubCategoryID, RegisterModelID, BrandID and
                // the IsMealSet and IsModifier flags. ISNULL makes a NULL flag equal to 0 on both
                // sides, so a stored NULL IsMealSet matches an incoming 0. A matched row gets
                // ModifiedBy and ModifiedOn, and its Name becomes the incoming name when the two
                // differ. If either name is NULL, the <> test is not true and the stored name
                // stays.
                case IEnumerable<Product> productsAndMealSets:
                    result = this.Write<Product>( FACTORY.Update<Product>
                        , @"
MERGE INTO
	[Product].[Products] AS [P]
USING 
	@Products AS [T]
ON
	[P].[PLU] = [T].[PLU]
    AND	
    [P].[SubCategoryID] = [T].[SubCategoryID]
    AND
    [P].[RegisterModelID] = [T].[RegisterModelID]
    AND
    [P].[BrandID] = [T].[BrandID]
    AND
    ISNULL( [P].[IsMealSet], 0 ) = ISNULL( [T].[IsMealSet], 0 )
    AND
    ISNULL( [P].[IsModifier], 0 ) = ISNULL( [T].[IsModifier], 0 )
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = @ProcessID
            , [ModifiedOn] = GETUTCDATE()
            , [Name] = CASE WHEN [T].[Name] <> [P].[Name] THEN [T].[Name] ELSE [P].[Name] END,
              [SubCategoryID] = CASE WHEN [T].[SubCategoryID] <> [P].[SubCategoryID] THEN [T].[SubCategoryID] ELSE [P].[SubCategoryID] END
WHEN NOT MATCHED THEN
	INSERT 
    ( 
		[SubcategoryID]
        , [RegisterModelID]
        , [BrandID]
        , [PLU]
		, [Name]
        , [DisplayAs]
        --, [IsUnit]
        , [IsMealSet]
        , [IsModifier]
        , [CreatedBy]
    )
	VALUES 
    ( 
		[T].[SubcategoryID]
        , [T].[RegisterModelID]
        , [T].[BrandID]
		, [T].[PLU]
        , UPPER( [T].[Name] )
        , [T].[DisplayAs]
        --, [T].[IsUnit]
        , [T].[IsMealSet]
        , [T].[IsModifier] 
        , @ProcessID
    )
OUTPUT
	[INSERTED].[ProductID]
	, [INSERTED].[PLU]
	, [INSERTED].[SubCategoryID]
    , [INSERTED].[RegisterModelID]
    , [INSERTED].[BrandID]
    , [INSERTED].[IsMealSet]
    , [INSERTED].[IsModifier];
"
                        , PARAMS.Prepare( this.ProcessID, productsAndMealSets )
                        , productsAndMealSets
                        );

                    if ( result ) {
                        logger.Trace( $"{this.type}: New products ({productsAndMealSets.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New products have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Payments match on Name alone. CategoryID from the batch is used only when a new
                // row is inserted, so an existing payment keeps its stored PaymentCategoryID.
                // OUTPUT returns PaymentID and Name.
                case IEnumerable<Payment> paymentTypes:
                    result = this.Write<Payment>( FACTORY.Update<Payment>
                        , "MERGE INTO\n\t[Transaction].[Payments] AS [P]\nUSING\n\t@Payments AS [T]\nON\n\t[P].[Name] = [T].[Name]\nWHEN MATCHED THEN\n\tUPDATE\n        SET [ModifiedBy] = [P].[ModifiedBy]\nWHEN NOT MATCHED THEN\n\tINSERT \n    (\n\t\t[Name]\n\t\t, [DisplayAs]\n        , [PaymentCategoryID]\n\t\t, [CreatedBy]\n\t)\n\tVALUES\n    (\n\t\tUPPER( [T].[Name] )\n\t\t, [T].[Name]\n        , [T].[CategoryID]\n\t\t, @ProcessID\n\t)\nOUTPUT\n\tINSERTED.[PaymentID]\n\t, INSERTED.[Name];"
                        , PARAMS.Prepare( this.ProcessID, paymentTypes )
                        , paymentTypes
                        );

                    if ( result ) {
                        logger.Trace( $"{this.type}: New payments ({paymentTypes.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New payments have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Taxes use the same name-only MERGE. [X] is the batch alias because [T] already
                // names the target table.
                case IEnumerable<Tax> taxes:
                    result = this.Write<Tax>( FACTORY.Update<Tax>
                        , "MERGE INTO\n\t[Transaction].[Taxes] AS [T]\nUSING\n    @Taxes AS [X]\nON\n\t[T].[Name] = [X].[Name]\nWHEN MATCHED THEN\n\tUPDATE\n        SET [ModifiedBy] = [T].[ModifiedBy]\nWHEN NOT MATCHED THEN\n\tINSERT \n    (\n\t\t[Name]\n\t\t, [DisplayAs]\n\t\t, [CreatedBy]\n\t)\n\tVALUES\n    (\n\t\tUPPER( [X].[Name] )\n\t\t, [X].[Name]\n\t\t, @ProcessID\n\t)\nOUTPUT\n\tINSERTED.[TaxID]\n\t, INSERTED.[Name];"
                        , PARAMS.Prepare( this.ProcessID, taxes )
                        , taxes
                        );

                    if ( result ) {
                        logger.Trace( $"{this.type}: New taxes ({taxes.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New taxes have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Discount categories match on Name only, with no brand column, unlike product
                // categories.
                case IEnumerable<DiscountCategory> discountCategories:
                    result = this.Write<DiscountCategory>( FACTORY.Update<DiscountCategory>
                        , "MERGE INTO\n\t[Discount].[Categories] AS [C]\nUSING \n\t@Categories AS [T]\nON\n\t[C].[Name] = [T].[Name]\nWHEN MATCHED THEN\n\tUPDATE\n        SET [ModifiedBy] = [C].[ModifiedBy]\nWHEN NOT MATCHED THEN\n\tINSERT \n    ( \n        [Name]\n        , [DisplayAs]\n        , [CreatedBy]\n    )\n\tVALUES \n    ( \n        UPPER( [T].[Name] )\n        , [T].[Name]\n        , @ProcessID\n    )\nOUTPUT\n\t[INSERTED].[CategoryID]\n\t, [INSERTED].[Name];"
                        , PARAMS.Prepare( this.ProcessID, discountCategories )
                        , discountCategories
                        );

                    if ( result ) {
                        logger.Trace( $"{this.type}: New discounts' categories ({discountCategories.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New discounts' categories have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Discounts match on Name, CategoryID, RegisterModelID, BrandID and
                // IsTransactionDiscount, with NULL flags treated as 0. IsEmployeeMeal is inserted
                // but is not part of the match, so a batch row that differs only in that flag
                // matches the existing row and the stored flag is kept.
                case IEnumerable<Discount> discounts:
                    result = this.Write<Discount>( FACTORY.Update<Discount>
                        , "MERGE INTO\n\t[Discount].[Discounts] AS [D]\nUSING \n\t@Discounts AS [T]\nON\n\t[D].[Name] = [T].[Name]\n    AND\t\n    [D].[CategoryID] = [T].[CategoryID]\n    AND\n    [D].[RegisterModelID] = [T].[RegisterModelID]\n    AND\n    [D].[BrandID] = [T].[BrandID]\n    AND\n    ISNULL( [D].[IsTransactionDiscount], 0 ) = ISNULL( [T].[IsTransactionDiscount], 0 )\nWHEN MATCHED THEN\n\tUPDATE\n        SET [ModifiedBy] = [D].[ModifiedBy]\nWHEN NOT MATCHED THEN\n\tINSERT \n    ( \n\t\t[CategoryID]\n        , [RegisterModelID]\n        , [BrandID]\n\t\t, [Name]\n        , [DisplayAs]\n        , [IsTransactionDiscount]\n        , [IsEmployeeMeal]\n        , [CreatedBy]\n    )\n\tVALUES \n    ( \n\t\t[T].[CategoryID]\n        , [T].[RegisterModelID]\n        , [T].[BrandID]\n        , UPPER( [T].[Name] )\n        , [T].[DisplayAs]\n        , [T].[IsTransactionDiscount]\n        , [T].[IsEmployeeMeal]\n        , @ProcessID\n    )\nOUTPUT\n\t[INSERTED].[DiscountID]\n\t, [INSERTED].[Name]\n\t, [INSERTED].[CategoryID]\n    , [INSERTED].[RegisterModelID]\n    , [INSERTED].[BrandID]\n    , [INSERTED].[IsTransactionDiscount];\n"
                        , PARAMS.Prepare( this.ProcessID, discounts )
                        , discounts
                        );

                    if ( result ) {
                        logger.Trace( $"{this.type}: New discounts ({discounts.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New discounts have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // A link row is inserted only when the LEFT JOIN finds no stored pair with the
                // same ProductID and LocationID, so writing the same list again adds nothing. The
                // join only sees rows stored before the statement, so a pair repeated inside one
                // batch is not filtered by it. No IDs are returned, so this Write overload takes
                // no factory.
                case IEnumerable<LocationProduct> locationProducts:
                    result = this.Write( "\nINSERT INTO\n\t[Product].[LocationProducts]\n\t(\n\t\t[ProductID]\n\t\t, [LocationID]\n\t\t, [CreatedBy]\n\t)\nSELECT\n\t[T].[ProductID]\n\t, [T].[LocationID]\n\t, @ProcessID\nFROM\n\t@LocationProducts AS [T]\n\t\tLEFT JOIN\n\t\t\t[Product].[LocationProducts] AS [LP] WITH(nolock)\n\t\t\t\tON [LP].[ProductID] = [T].[ProductID]\n\t\t\t\t\tAND\n\t\t\t\t\t[LP].[LocationID] = [T].[LocationID]\nWHERE\n\t[LP].[LocationProductID] IS NULL;\n"
                        , PARAMS.Prepare( this.ProcessID, locationProducts )
                        );

                    if ( result ) {
                        logger.Trace( $"{this.type}: New location-product pairs ({locationProducts.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New location-product pairs have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Discount links use the same insert-if-absent pattern, keyed on DiscountID and
                // LocationID.
                case IEnumerable<LocationDiscount> locationDiscounts:
                    result = this.Write( "INSERT INTO\n\t[Discount].[LocationDiscounts]\n\t(\n\t\t[DiscountID]\n\t\t, [LocationID]\n\t\t, [CreatedBy]\n\t)\nSELECT\n\t[T].[DiscountID]\n\t, [T].[LocationID]\n\t, @ProcessID\nFROM\n\t@LocationDiscounts AS [T]\n\t\tLEFT JOIN\n\t\t\t[Discount].[LocationDiscounts] AS [LD] WITH(nolock)\n\t\t\t\tON [LD].[DiscountID] = [T].[DiscountID]\n\t\t\t\t\tAND\n\t\t\t\t\t[LD].[LocationID] = [T].[LocationID]\nWHERE\n\t[LD].[LocationDiscountID] IS NULL;"
                        , PARAMS.Prepare( this.ProcessID, locationDiscounts )
                        );

                    if ( result ) {
                        logger.Trace( $"{this.type}: New location-discount pairs ({locationDiscounts.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New location-discount pairs have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Payment links likewise, keyed on PaymentID and LocationID.
                case IEnumerable<LocationPayment> locationPayments:
                    result = this.Write( "INSERT INTO\n\t[Payment].[LocationPayments]\n\t(\n\t\t[PaymentID]\n\t\t, [LocationID]\n\t\t, [CreatedBy]\n\t)\nSELECT\n\t[T].[PaymentID]\n\t, [T].[LocationID]\n\t, @ProcessID\nFROM\n\t@LocationPayments AS [T]\n\t\tLEFT JOIN\n\t\t\t[Payment].[LocationPayments] AS [LP] WITH(nolock)\n\t\t\t\tON [LP].[PaymentID] = [T].[PaymentID]\n\t\t\t\t\tAND\n\t\t\t\t\t[LP].[LocationID] = [T].[LocationID]\nWHERE\n\t[LP].[LocationPaymentID] IS NULL;"
                        , PARAMS.Prepare( this.ProcessID, locationPayments )
                        );

                    if ( result ) {
                        logger.Trace( $"{this.type}: New location-payment pairs ({locationPayments.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: New location-payment pairs have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Actions are inserted without any existence check, so writing the same list twice
                // stores it twice. WriteTransactions sends the same statement for a batch's
                // actions after deleting the old ones.
                case IEnumerable<TransactionAction> transactionActions:
                    result = this.Write( "INSERT INTO\n    [Transaction].[TransactionActions]\n    (\n        [TransactionID]\n        , [ActionID]\n        , [EmployeeID]\n        , [RegisterID]\n        , [LocationID]\n        , [TypeID]\n        , [Count]\n        , [Order]\n        , [Description]        \n        , [Value]\n        , [ValueID]\n        , [Duration]\n        , [BusinessDayKey]\n        , [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [ActionDateTime]\n        , [VideoDateTime]\n        , [CreatedBy]\n    )\nSELECT\n    [TransactionID]\n    , [ActionID]\n    , [EmployeeID]\n    , [RegisterID]\n    , [LocationID]\n    , [TypeID]\n    , [Count]\n    , [Order]\n    , [Description]     \n    , [Value]\n    , [ValueID]\n    , [Duration]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , [ActionDateTime]\n    , [VideoDateTime]\n    , @ProcessID\nFROM\n    @TransactionActions;"
                        , PARAMS.Prepare( this.ProcessID, transactionActions )
                        );
                    if ( result ) {
                        logger.Trace( $"{this.type}: Actions in transactions ({transactionActions.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: Actions in transactions have not been written.", this.ParserType, this.ProcessID );
                    }
                    break;

                // Cash operations go through their own MERGE and receipt step in
                // WriteCashOperations.
                case IEnumerable<CashOperation> cashOperations:
                    result = this.WriteCashOperations( cashOperations );
                    break;

                // A list of any other element type throws rather than returning false, and the
                // message names T.
                default:
                    throw new NotSupportedException( $"{this.type}: Unknown type: {typeof( T )}." );
            }

            return result;
        }

        /// <summary>
        /// Looks up stored transactions matching the given ones on BusinessDayKey, LocationID,
        /// UniqueKey and Number. The found rows go with the list to FACTORY.Update2 through
        /// UpdateCollection, whose result is returned. RegisterID and TypeID are not part of the
        /// join.
        /// </summary>
        public bool Read( IEnumerable<Transaction> transactions )
            => this.UpdateCollection<Transaction>( FACTORY.Update2<Transaction>
                , @"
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
                    [T].[Number] = [X].[Number];"
                , transactions
                , PARAMS.Prepare( this.ProcessID, transactions )
                );

        /// <summary>
        /// Reads one stored sale transaction with its products, discounts, payments and taxes,
        /// resolving catalog IDs through the maps of repository r. Only T equal to Transaction is
        /// handled. Any other T gets an error log and default(T). When no row is found the result
        /// is also default(T).
        /// </summary>
        public T Read<T>( Repository r, params long[] args ) where T : DBObject {
            var result = default( T );
            // The local type holds typeof(T) and hides the field of the same name here. The log
            // call below uses this.type to reach the field.
            var type = typeof( T );
            if ( type == typeof( Transaction ) ) {
                // args must hold, in this order, the type ID, business day key, location ID and
                // unique key; fewer than four values throws IndexOutOfRangeException. The type ID
                // is narrowed from long to int.
                var typeID = (int)args[0];
                var businessDayKey = args[1];
                var locationID = args[2];
                var uniqueKey = args[3];
                // TOP(1) returns at most one row, filtered to TypeID 1 and to the given business
                // day and location. The four values go to PARAMS.TRANSACTION.READ_ONE, which
                // builds the parameters the query names. Locations are resolved through
                // r.Locations.
                var transaction = this.Read<Transaction, Location>( FACTORY.Create<Transaction, Location>
                    , @"
SELECT TOP( 1 )
	[TransactionID] AS [ID]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [Date]
	, [Gross]
	, [Net]
	--, [Tax]
    , [Number]
    , [TypeID]
FROM
	[Transaction].[Transactions] WITH(nolock)
WHERE
	[TypeID] = 1 -- only sale
	AND
	[BusinessDayKey] = @BusinessDayKey
	AND
	[LocationID] = @LocationID
	--AND
	--[RegisterID] = @RegisterID
	AND
	[OriginalID] = @OriginalID
    --AND
    --CASE
	--	WHEN @RegisterID = 0 THEN 1
	--	WHEN [RegisterID] = @RegisterID THEN 1
	--	ELSE 0
	--END = 1;
", PARAMS.TRANSACTION.READ_ONE( this.ProcessID, typeID, businessDayKey, locationID, uniqueKey ), r.Locations
                    );

                // Every child read below is keyed by the ID of the row found, and runs only when a
                // row was found.
                if ( transaction != null ) {
                    var id = transaction.ID;

                    // Product items are read by TransactionID and resolved against r.Products.
                    // Each gets a back reference to the transaction before it is added to the
                    // transaction's Products.
                    var products = this.ReadCollection<ProductItem, Product>( FACTORY.Create<ProductItem, Product>
                        , @"
SELECT
    [TransactionProductID] AS [ID]
	, [ProductID]
	, [Amount]
	, [Quantity]
	, [Price]
	, [ProductOrder] AS [Order]
FROM
	[Transaction].[TransactionProducts] WITH(nolock)
WHERE
	[TransactionID] = @TransactionID;
" , r.Products, PARAMS.TRANSACTION.Id( this.ProcessID, id )
                        );

                    if ( products.Any() ) {
                        foreach ( var product in products ) {
                            product.Transaction = transaction;
                            transaction.Products.Add( product );
                        }
                    }

                    // ParentID is read as 0 when NULL. Discounts whose Parent comes back null
                    // belong to the whole transaction; the others are attached to a product item
                    // of this same transaction.
                    var discounts = this.ReadCollection<DiscountItem, Discount>( FACTORY.Create<DiscountItem, Discount>
                        , @"
SELECT
    [TransactionDiscountID] AS [ID]
	, [DiscountID]
	, [Amount]
	, [Quantity]
	, ISNULL( [ParentID], 0 ) AS [ParentID]
	, [DiscountOrder] AS [Order]
FROM
	[Transaction].[TransactionDiscounts] WITH(nolock)
WHERE
	[TransactionID] = @TransactionID;
" , r.Discounts, PARAMS.TRANSACTION.Id( this.ProcessID, id )
                        );

                    if ( discounts.Any() ) {
                        foreach ( var discount in discounts ) {
                            discount.Transaction = transaction;
                            if ( discount.Parent == null ) {
                                transaction.Discounts.Add( discount );
                            }
                            else {
                                // The Parent is replaced by the ProductItem with the same ID from
                                // the list read above, so the discount points at the fully read
                                // item. A discount whose parent ID matches no item read here is
                                // added to neither list. The search is linear, so the cost grows
                                // with discounts times products.
                                var product = products.FirstOrDefault( x => x.ID == discount.Parent.ID );
                                if ( product != null ) {
                                    discount.Parent = product;
                                    product.Discounts.Add( discount );
                                }
                            }
                        }
                    }

                    // Payment items carry Amount, Change and Tip and are linked back to the
                    // transaction in the same way.
                    var payments = this.ReadCollection<PaymentItem, Payment>( FACTORY.Create<PaymentItem, Payment>
                        , @"
SELECT
    [TransactionPaymentID] AS [ID]
	, [PaymentID]
	, [Amount]
	, [Change]
	, [Tip]
	, [PaymentOrder] AS [Order]
FROM
	[Transaction].[TransactionPayments] WITH(nolock)
WHERE
	[TransactionID] = @TransactionID;
" , r.Payments, PARAMS.TRANSACTION.Id( this.ProcessID, id )
                        );

                    if ( payments.Any() ) {
                        foreach ( var payment in payments ) {
                            payment.Transaction = transaction;
                            transaction.Payments.Add( payment );
                        }
                    }

                    // Tax items are read last and attached in the same way.
                    var taxes = this.ReadCollection<TaxItem, Tax>( FACTORY.Create<TaxItem, Tax>
                        , @"
SELECT
    [TransactionTaxID] AS [ID]
	, [TaxID]
	, [Amount]
	, [TaxOrder] AS [Order]
FROM
	[Transaction].[TransactionTaxes] WITH(nolock)
WHERE
	[TransactionID] = @TransactionID;
"
                        , r.Taxes, PARAMS.TRANSACTION.Id( this.ProcessID, id )
                        );

                    if ( taxes.Any() ) {
                        foreach ( var tax in taxes ) {
                            tax.Transaction = transaction;
                            transaction.Taxes.Add( tax );
                        }
                    }

                    // T was checked to be Transaction, so the object is converted to T through
                    // Convert.ChangeType and returned.
                    result = (T)Convert.ChangeType( transaction, type );
                }
            }
            else {
                // Other types only produce an error log; nothing is thrown here, unlike Write<T>.
                logger.Error( $"{this.type}: NotSupportedException: type: {typeof( T )}", this.ParserType, this.ProcessID );
            }

            return result;
        }

        /// <summary>
        /// Upserts cash operations into the Transactions table and then upserts their receipts.
        /// Rows match on BusinessDayKey, LocationID, RegisterID, UniqueKey, TypeID and Number.
        /// OUTPUT returns those keys with the TransactionID and an IsNew bit (1 when $ACTION is
        /// INSERT, 0 otherwise), and the rows go to Write with FACTORY.Update and the list.
        /// IsCustomerSale is NULL on insert and untouched on update. The caching flag is not
        /// consulted; both writes use the main connection.
        /// </summary>
        private bool WriteCashOperations( IEnumerable<CashOperation>cashOperations ) {
            // On a match, Gross is overwritten with Net and Tax with 0, and the insert does the
            // same, so a cash operation carries no tax.
            var result = this.Write<CashOperation>( FACTORY.Update<CashOperation>
                , "MERGE INTO\n\t[Transaction].[Transactions] AS [T]\nUSING\n\t@CashOperations AS [X]\nON\n\t[T].[BusinessDayKey] = [X].[BusinessDayKey]\n\tAND\n\t[T].[LocationID] = [X].[LocationID]\n    AND\n    [T].[RegisterID] = [X].[RegisterID]\n    AND\n    [T].[UniqueKey] = [X].[UniqueKey]\n    AND\n    [T].[TypeID] = [X].[TypeID]\n    AND\n    [T].[Number] = [X].[Number]\nWHEN MATCHED THEN\n\tUPDATE\n\t\tSET\n           [EmployeeID] = [X].[EmployeeID]\n\t\t    , [Gross] = [X].[Net]\n\t\t    , [Net] = [X].[Net]\n\t\t    , [Tax] = 0\n            , [VideoDateTime] = [X].[VideoDateTime]\n            , [ModifiedBy] = @ProcessID\n            , [ModifiedOn] = GETUTCDATE()\nWHEN NOT MATCHED THEN\n\tINSERT\n\t(\n\t\t[LocationID]\n\t\t, [RegisterID]\n\t\t, [EmployeeID]\n\t\t, [TypeID]\n\t\t, [Date]\n\t\t, [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n\t\t, [BusinessTimeExtKey]\n\t\t, [Number] \n\t\t, [Gross]\n\t\t, [Net]\n\t\t, [Tax]\n        , [UniqueKey]\n\t\t, [VideoDateTime]\n        , [CreatedBy]\n        , [IsCustomerSale]\n\n\t)\n\tVALUES\n\t(\n\t\t[LocationID]\n\t\t, [RegisterID]\n\t\t, [EmployeeID]\n\t\t, [TypeID]\n\t\t, [Date]\n\t\t, [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n\t\t, [BusinessTimeExtKey]\n\t\t, [Number]\n\t\t, [Net]\n\t\t, [Net]\n\t\t, 0\n        , [UniqueKey]\n        , [VideoDateTime]\n\t\t, @ProcessID\n        , NULL\n\t)\nOUTPUT\n\t[INSERTED].[TransactionID]\n\t, [INSERTED].[BusinessDayKey]\n    , [INSERTED].[BusinessTimeKey]\n\t, [INSERTED].[BusinessTimeExtKey]\n\t, [INSERTED].[LocationID]\n\t, [INSERTED].[RegisterID]\n\t, [INSERTED].[UniqueKey]\n\t, [INSERTED].[TypeID]\n--    , CAST([INSERTED].[Number] AS varchar(50)) AS [Number]\n    , [INSERTED].[Number]\n    , CAST( (\n        CASE\n\t        WHEN $ACTION = 'INSERT' THEN 1\n\t        WHEN $ACTION = 'UPDATE' THEN 0\n\t        ELSE 0\n        END\n    ) AS bit ) AS [IsNew];"
                , PARAMS.Prepare( this.ProcessID, cashOperations )
                , cashOperations
                );
            // If the MERGE fails, the method returns before the receipts are written.
            if ( result ) {
                logger.Trace( $"{this.type}: New cashoperations ({cashOperations.Count()}) have been written.", this.ParserType, this.ProcessID );
            }
            else {
                logger.Error( $"{this.type}: New cashoperations have not been written.", this.ParserType, this.ProcessID );
                return false;
            }
            // Cash operations without a receipt are skipped. Where is deferred, so the filter runs
            // again for Any and for PARAMS.Prepare.
            var receipts = cashOperations.Select( c => c.Receipt ).Where( r => r != null );

            if ( receipts.Any() ) {
                // Receipts match on BusinessDayKey and TransactionID. A match replaces Body and
                // the business keys, and a miss inserts a new row. The trace line after it reports
                // the number of cash operations, not of receipts.
                result = this.Write( "MERGE INTO\n\t[Transaction].[TransactionReceipts] AS [TR]\nUSING\n\t@Receipts AS [R]\nON\n    [TR].[BusinessDayKey] = [R].[BusinessDayKey]\n    AND\n\t[TR].[TransactionID] = [R].[TransactionID]\nWHEN MATCHED THEN\n\tUPDATE\n\t\tSET\n\t\t\t[Body] = [R].[Body]\n\t\t\t, [ModifiedOn] = GETDATE()\n\t\t\t, [ModifiedBy] = @ProcessID\n            , [BusinessDayKey] = [R].[BusinessDayKey]\n\t        , [BusinessTimeKey] = [R].[BusinessTimeKey]\nWHEN NOT MATCHED THEN\n\tINSERT\n\t(\n\t\t[TransactionID]\n\t\t, [Body]\n\t\t, [CreatedBy]\n        , [BusinessDayKey]\n\t    , [BusinessTimeKey]\n\t)\n\tVALUES\n\t(\n\t\t[TransactionID]\n\t\t, [Body]\n\t\t, @ProcessID\n        , [BusinessDayKey]\n\t    , [BusinessTimeKey]\n\t);"
                    , PARAMS.Prepare( this.ProcessID, receipts )
                    );
                if ( result ) {
                    logger.Trace( $"{this.type}: New cashoperations receipts ({cashOperations.Count()}) have been written.", this.ParserType, this.ProcessID );
                }
                else {
                    logger.Error( $"{this.type}: New cashoperations have not been written.", this.ParserType, this.ProcessID );
                    return false;
                }
            }
            // With no receipts, result still holds the success of the first MERGE, so true is
            // returned.
            return result;
        }

        /// <summary>
        /// Writes a batch of transactions and then all their child rows, one step at a time. The
        /// header MERGE comes first; its OUTPUT goes to FACTORY.Update and carries each
        /// TransactionID and an IsNew flag, which later steps read. Each step logs a trace on
        /// success. On failure it logs an error and returns false at once, and the steps already
        /// run are not undone here.
        /// </summary>
        private bool WriteTransactions( IEnumerable<Transaction> transactions ) {
            // Rows match on the same six keys as cash operations. A matched row has its flags,
            // totals, employee-meal and correction values, OriginalID, ParentTransactionID and
            // VideoDateTime replaced. Date, the business time keys and the six key columns stay as
            // stored. IsNew is 1 for inserted rows and 0 for updated ones.
            var result = this.Write<Transaction>( FACTORY.Update<Transaction>
                , "MERGE INTO\n\t[Transaction].[Transactions] AS [T]\nUSING\n\t@Transactions AS [X]\nON\n\t[T].[BusinessDayKey] = [X].[BusinessDayKey]\n\tAND\n\t[T].[LocationID] = [X].[LocationID]\n    AND\n    [T].[RegisterID] = [X].[RegisterID]\n    AND\n    [T].[UniqueKey] = [X].[UniqueKey]\n    AND\n    [T].[TypeID] = [X].[TypeID]\n    AND\n    [T].[Number] = [X].[Number]\nWHEN MATCHED THEN\n\tUPDATE\n\t\tSET\n           [EmployeeID] = [X].[EmployeeID]\n            , [IsVoid] = [X].[IsVoid]\n            , [IsRefund] = [X].[IsRefund]\n            , [IsCorrected] = [X].[IsCorrected]\n            , [IsCustomerSale] = [X].[IsCustomerSale]\n            , [IsSuspiciousSystem] = [X].[IsSuspiciousSystem]\n            , [SuspiciousFactor] = [X].[SuspiciousFactor]\n\t\t    , [Gross] = [X].[Gross]\n\t\t    , [Net] = [X].[Net]\n\t\t    , [Tax] = [X].[Tax]\n            , [Discount] = [X].[Discount]\n            , [EmployeeMealCount] = [X].[EmployeeMealCount]\n            , [EmployeeMealValue] = [X].[EmployeeMealValue]\n            , [CorrectedProductsValue] = [X].[CorrectedProductsValue]\n            , [OriginalID] = [X].[OriginalID]\n            , [ParentTransactionID] = [X].[ParentTransactionID]\n            , [VideoDateTime] = [X].[VideoDateTime]\n            , [ModifiedBy] = @ProcessID\n            , [ModifiedOn] = GETUTCDATE()\nWHEN NOT MATCHED THEN\n\tINSERT\n\t(\n\t\t[LocationID]\n\t\t, [RegisterID]\n\t\t, [EmployeeID]\n\t\t, [TypeID]\n\t\t, [Date]\n\t\t, [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n\t\t, [BusinessTimeExtKey]\n\t\t, [Number]\n        , [IsVoid]\n        , [IsRefund]\n        , [IsCorrected]\n        , [IsCustomerSale]\n        , [IsSuspiciousSystem]\n        , [SuspiciousFactor]\n\t\t, [Gross]\n\t\t, [Net]\n\t\t, [Tax]\n\t\t, [Discount]\n        , [EmployeeMealCount]\n        , [EmployeeMealValue]\n        , [CorrectedProductsValue]\n        , [UniqueKey]\n        , [OriginalID]\n        , [ParentTransactionID]\n\t\t, [VideoDateTime]\n        , [CreatedBy]\n\t)\n\tVALUES\n\t(\n\t\t[LocationID]\n\t\t, [RegisterID]\n\t\t, [EmployeeID]\n\t\t, [TypeID]\n\t\t, [Date]\n\t\t, [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n\t\t, [BusinessTimeExtKey]\n\t\t, [Number]\n        , [IsVoid]\n        , [IsRefund]\n        , [IsCorrected]\n        , [IsCustomerSale]\n        , [IsSuspiciousSystem]\n        , [SuspiciousFactor]\n\t\t, [Gross]\n\t\t, [Net]\n\t\t, [Tax]\n\t\t, [Discount]\n        , [EmployeeMealCount]\n        , [EmployeeMealValue]\n        , [CorrectedProductsValue]\n        , [UniqueKey]\n        , [OriginalID]\n        , [ParentTransactionID]\n        , [VideoDateTime]\n\t\t, @ProcessID\n\t)\nOUTPUT\n\t[INSERTED].[TransactionID]\n\t, [INSERTED].[BusinessDayKey]\n    , [INSERTED].[BusinessTimeKey]\n\t, [INSERTED].[BusinessTimeExtKey]\n\t, [INSERTED].[LocationID]\n\t, [INSERTED].[RegisterID]\n\t, [INSERTED].[UniqueKey]\n\t, [INSERTED].[TypeID]\n--    , CAST([INSERTED].[Number] AS varchar(50)) AS [Number]\n    , [INSERTED].[Number]\n    , CAST( (\n        CASE\n\t        WHEN $ACTION = 'INSERT' THEN 1\n\t        WHEN $ACTION = 'UPDATE' THEN 0\n\t        ELSE 0\n        END\n    ) AS bit ) AS [IsNew];"
                , PARAMS.Prepare( this.ProcessID, transactions ), transactions
                );

            if ( result ) {
                logger.Trace( $"{this.type}: Transactions ({transactions.Count()}) have been written.", this.ParserType, this.ProcessID );
            }
            else {
                logger.Error( $"{this.type}: Transactions have not been written.", this.ParserType, this.ProcessID );
                return false;
            }

            // With caching on, the batch is also registered through
            // [ParserCache].[InsertDefinitions] on the cache connection before any child rows go
            // there. The matching ReleaseDefinitions call is made at the very end. A failure here
            // stops the method before any child row is written.
            if ( this.isCachingEnabled ) {
                result = this.Write<Transaction>( FACTORY.UpdateDefinition
                    , "EXEC [ParserCache].[InsertDefinitions] @TransactionDefinitions;"
                    , PARAMS.PrepareCache( this.ProcessID, transactions )
                    , transactions
                    , cacheConnectionString );
                if ( result ) {
                    logger.Trace( $"{this.type}: Transaction definitions ({transactions.Count()}) have been written.", this.ParserType, this.ProcessID );
                }
                else {
                    logger.Error( $"{this.type}: Transaction definitions have not been written.", this.ParserType, this.ProcessID );
                    return false;
                }
            }

            // Old child rows are removed only when caching is off, so that rewriting an existing
            // transaction replaces its items instead of adding a second copy. The step runs only
            // if at least one transaction was matched (IsNew false); a batch of only new
            // transactions skips every delete.
            if ( !this.isCachingEnabled ) {
                if ( transactions.Where( t => !t.IsNew ).Any() ) {
                    // Deletes run one business day at a time, each keyed by BusinessDayKey and
                    // transaction ID. A batch spanning two days gives two rounds of four or five
                    // deletes.
                    foreach ( var bdk in transactions.GroupBy( t => t.BusinessDayKey ).Select( x => x.Key ) ) {
                        // The product, discount, tax and payment DELETEs are keyed by all
                        // transactions of the day, not only the ones that are not new. Rows are removed only where a row
                        // already exists for that day and ID.
                        var dayTransactions = transactions.Where( t => t.BusinessDayKey == bdk );
                        // DELETE with a join removes every product row of these transactions for
                        // that day. productsCount receives the count Execute reports and is only
                        // logged.
                        var deleted = this.Execute( @"DELETE FROM
	[Transaction].[TransactionProducts]
FROM
	[Transaction].[TransactionProducts] AS [P] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
    				[P].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[P].[TransactionID] = [X].[ID];"
                            , PARAMS.TRANSACTION.Ids( this.ProcessID, dayTransactions ), out int productsCount
                            );
                        // A failed delete is logged and the method returns false, so the
                        // re-insert that follows does not leave duplicate child rows.
                        if ( deleted ) {
                            logger.Trace( $"{this.type}: Transactions' products {productsCount} have been deleted.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Can't delete transactions' products.", this.ParserType, this.ProcessID );
                            return false;
                        }
                        deleted = this.Execute( @"DELETE FROM
	[Transaction].[TransactionDiscounts]
FROM
	[Transaction].[TransactionDiscounts] AS [D] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
					[D].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[D].[TransactionID] = [X].[ID];"
                            , PARAMS.TRANSACTION.Ids( this.ProcessID, dayTransactions ), out int discountsCount
                            );
                        if ( deleted ) {
                            logger.Trace( $"{this.type}: Transactions' discounts {discountsCount} have been deleted.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Can't delete transactions' discounts.", this.ParserType, this.ProcessID );
                            return false;
                        }
                        deleted = this.Execute( @"DELETE FROM
	[Transaction].[TransactionTaxes]
FROM
	[Transaction].[TransactionTaxes] AS [T] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
					[T].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[T].[TransactionID] = [X].[ID];"
                            , PARAMS.TRANSACTION.Ids( this.ProcessID, dayTransactions ), out int taxesCount
                            );
                        if ( deleted ) {
                            logger.Trace( $"{this.type}: Transactions' taxes {taxesCount} have been deleted.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Can't delete transactions' taxes.", this.ParserType, this.ProcessID );
                            return false;
                        }
                        deleted = this.Execute( @"DELETE FROM
	[Transaction].[TransactionPayments]
FROM
	[Transaction].[TransactionPayments] AS [P] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
					[P].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[P].[TransactionID] = [X].[ID];"
                            , PARAMS.TRANSACTION.Ids( this.ProcessID, dayTransactions ), out int paymentsCount
                            );
                        if ( deleted ) {
                            logger.Trace( $"{this.type}: Transactions' payments {paymentsCount} have been deleted.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Can't delete transactions' payments.", this.ParserType, this.ProcessID );
                            return false;
                        }
                        // A transaction is skipped only when its sole action is a
                        // TransactionServedAction. If every transaction of the day is skipped, no
                        // action rows are deleted for that day. When the delete does run, it is
                        // keyed only by the transactions that were not skipped.
                        var served = new List<Transaction>();
                        // Example: a day with transaction A, whose only action is a
                        // TransactionServedAction, and transaction B, with three actions, puts
                        // only B in the list, so A's stored action rows stay.
                        foreach ( var transaction in dayTransactions ) {
                            if ( !( transaction.Actions.Count == 1 && transaction.Actions.First() is TransactionServedAction ) ) {
                                served.Add( transaction );
                            }
                        }
                        if ( served.Any() ) {
                            deleted = this.Execute( @"DELETE FROM
	[Transaction].[TransactionActions]
FROM
	[Transaction].[TransactionActions] AS [A] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
					[A].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[A].[TransactionID] = [X].[ID];"
                                , PARAMS.TRANSACTION.Ids( this.ProcessID, served ), out int actionsCount
                                );
                            if ( deleted ) {
                                logger.Trace( $"{this.type}: Transactions' actions {actionsCount} have been deleted.", this.ParserType, this.ProcessID );
                            }
                            else {
                                logger.Error( $"{this.type}: Can't delete transactions' actions.", this.ParserType, this.ProcessID );
                                return false;
                            }
                        }
                    }
                }
            }

            // Flatten with p => p.Products combines each transaction's product items with the
            // items nested under them. The resulting sequence holds both top-level items (Parent
            // null) and nested ones (Parent set). It is deferred LINQ, so each Where, Any and
            // Count below walks it again.
            var products = transactions.SelectMany( t => t.Products ).Flatten( p => p.Products );

            if ( products.Any() ) {
                // Products are written in four passes in a fixed order: top-level non-qualifiers,
                // nested non-qualifiers, top-level qualifiers, nested qualifiers. Each pass's
                // parameters are built only when its call is made, which is after the earlier pass
                // has returned its OUTPUT rows through FACTORY.Update. IsQualifier is read from
                // p.Product, so every item needs its Product set.
                var pm = products.Where( p => p.Parent == null && !p.Product.IsQualifier );
                if ( pm.Any() ) {
                    // With caching on, the pass goes to [ParserCache].[InsertProducts] on the
                    // cache connection through Execute, which is given no factory and no list.
                    if ( this.isCachingEnabled ) {
                        result = this.Execute( "EXEC [ParserCache].[InsertProducts] @TransactionProducts;"
                            , PARAMS.PrepareCache( this.ProcessID, pm )
                            , this.cacheConnectionString
                            );
                    }
                    else {
                        // Without caching, rows go into TransactionProducts with IsCorrected NULL.
                        // OUTPUT returns the new TransactionProductID with TransactionID,
                        // ProductID, ProductOrder and ParentID (0 when NULL), and Write receives
                        // these rows with FACTORY.Update and pm.
                        result = this.Write<ProductItem>( FACTORY.Update<ProductItem>, "INSERT INTO\n\t[Transaction].[TransactionProducts]\n\t(\n\t\t[TransactionID]\n        , [ProductID]\n\t\t, [Amount]\n        , [Price]\n        , [Quantity]\n\t\t, [ProductOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n\t)\nOUTPUT\n    [INSERTED].[TransactionProductID]\n    , [INSERTED].[TransactionID]\n    , [INSERTED].[ProductID]\n    , [INSERTED].[ProductOrder]\n    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]\nSELECT\n\t[TransactionID]\n    , [ProductID]\n\t, [Amount]\n    , [Price]\n    , [Quantity]\n\t, [ProductOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , NULL\nFROM\n\t@TransactionProducts;"
                            , PARAMS.Prepare( this.ProcessID, pm )
                            , pm
                            );
                    }
                    if ( result ) {
                        logger.Trace( $"{this.type}: Products (products and meal sets) in transactions ({pm.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: Products (products and meal sets) in transactions have not been written.", this.ParserType, this.ProcessID );
                        return false;
                    }
                }

                // Nested non-qualifier items. Their parameters are prepared only now, after the
                // top-level pass above has been written.
                var pmc = products.Where( p => p.Parent != null && !p.Product.IsQualifier );
                if ( pmc.Any() ) {
                    if ( this.isCachingEnabled ) {
                        result = this.Execute( "EXEC [ParserCache].[InsertProducts] @TransactionProducts;"
                            , PARAMS.PrepareCache( this.ProcessID, pmc )
                            , this.cacheConnectionString
                            );
                    }
                    else {
                        result = this.Write<ProductItem>( FACTORY.Update<ProductItem>, "INSERT INTO\n\t[Transaction].[TransactionProducts]\n\t(\n\t\t[TransactionID]\n        , [ProductID]\n\t\t, [Amount]\n        , [Price]\n        , [Quantity]\n\t\t, [ProductOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n\t)\nOUTPUT\n    [INSERTED].[TransactionProductID]\n    , [INSERTED].[TransactionID]\n    , [INSERTED].[ProductID]\n    , [INSERTED].[ProductOrder]\n    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]\nSELECT\n\t[TransactionID]\n    , [ProductID]\n\t, [Amount]\n    , [Price]\n    , [Quantity]\n\t, [ProductOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , NULL\nFROM\n\t@TransactionProducts;"
                            , PARAMS.Prepare( this.ProcessID, pmc )
                            , pmc
                            );
                    }
                    if ( result ) {
                        logger.Trace( $"{this.type}: Products (in meal sets) in transactions ({pmc.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: Products (in meal sets) in transactions have not been written.", this.ParserType, this.ProcessID );
                        return false;
                    }
                }

                // Top-level qualifier items form the third pass.
                var pq = products.Where( p => p.Parent == null && p.Product.IsQualifier );
                if ( pq.Any() ) {
                    if ( this.isCachingEnabled ) {
                        result = this.Execute( "EXEC [ParserCache].[InsertProducts] @TransactionProducts;"
                            , PARAMS.PrepareCache( this.ProcessID, pq )
                            , this.cacheConnectionString
                            );
                    }
                    else {
                        result = this.Write<ProductItem>( FACTORY.Update<ProductItem>, "INSERT INTO\n\t[Transaction].[TransactionProducts]\n\t(\n\t\t[TransactionID]\n        , [ProductID]\n\t\t, [Amount]\n        , [Price]\n        , [Quantity]\n\t\t, [ProductOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n\t)\nOUTPUT\n    [INSERTED].[TransactionProductID]\n    , [INSERTED].[TransactionID]\n    , [INSERTED].[ProductID]\n    , [INSERTED].[ProductOrder]\n    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]\nSELECT\n\t[TransactionID]\n    , [ProductID]\n\t, [Amount]\n    , [Price]\n    , [Quantity]\n\t, [ProductOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , NULL\nFROM\n\t@TransactionProducts;"
                            , PARAMS.Prepare( this.ProcessID, pq )
                            , pq
                            );
                    }
                    if ( result ) {
                        logger.Trace( $"{this.type}: Products (qualifiers) in transactions ({pq.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: Products (qualifiers) in transactions have not been written.", this.ParserType, this.ProcessID );
                        return false;
                    }
                }

                // Nested qualifier items form the last pass. The four filters split the items on
                // two yes/no tests, so each item with a Product lands in exactly one pass.
                var pqq = products.Where( p => p.Parent != null && p.Product.IsQualifier );
                if ( pqq.Any() ) {
                    if ( this.isCachingEnabled ) {
                        result = this.Execute( "EXEC [ParserCache].[InsertProducts] @TransactionProducts;"
                            , PARAMS.PrepareCache( this.ProcessID, pqq )
                            , this.cacheConnectionString
                            );
                    }
                    else {
                        result = this.Write<ProductItem>( FACTORY.Update<ProductItem>, "INSERT INTO\n\t[Transaction].[TransactionProducts]\n\t(\n\t\t[TransactionID]\n        , [ProductID]\n\t\t, [Amount]\n        , [Price]\n        , [Quantity]\n\t\t, [ProductOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n\t)\nOUTPUT\n    [INSERTED].[TransactionProductID]\n    , [INSERTED].[TransactionID]\n    , [INSERTED].[ProductID]\n    , [INSERTED].[ProductOrder]\n    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]\nSELECT\n\t[TransactionID]\n    , [ProductID]\n\t, [Amount]\n    , [Price]\n    , [Quantity]\n\t, [ProductOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , NULL\nFROM\n\t@TransactionProducts;"
                            , PARAMS.Prepare( this.ProcessID, pqq )
                            , pqq
                            );
                    }
                    if ( result ) {
                        logger.Trace( $"{this.type}: Products (qualifiers) in transactions ({pqq.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: Products (qualifiers) in transactions have not been written.", this.ParserType, this.ProcessID );
                        return false;
                    }
                }

                // Transaction-level discounts and the discounts of every product item, nested ones
                // included, go in one batch after all four product passes. ParentID is sent as the
                // item holds it, and IsCorrected is NULL.
                var discounts = transactions.SelectMany( t => t.Discounts ).Concat( products.SelectMany( p => p.Discounts ) );

                if ( discounts.Any() ) {
                    if ( this.isCachingEnabled ) {
                        result = this.Execute( "EXEC [ParserCache].[InsertDiscounts] @TransactionDiscounts;"
                            , PARAMS.PrepareCache( this.ProcessID, discounts )
                            , this.cacheConnectionString
                            );
                    }
                    else {
                        result = this.Write( "INSERT INTO\n\t[Transaction].[TransactionDiscounts]\n\t(\n\t\t[TransactionID]\n        , [DiscountID]\n        , [Amount]\n        , [Quantity]\n\t\t, [DiscountOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n\t)\nSELECT\n\t[TransactionID]\n    , [DiscountID]\n\t, [Amount]\n    , [Quantity]\n\t, [DiscountOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , NULL\nFROM\n\t@TransactionDiscounts;"
                            , PARAMS.Prepare( this.ProcessID, discounts )
                            );
                    }
                    if ( result ) {
                        logger.Trace( $"{this.type}: Discounts in transactions ({discounts.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: Discounts in transactions have not been written.", this.ParserType, this.ProcessID );
                        return false;
                    }
                }
            }
            else {
                // When no transaction has any product item, only transaction-level discounts
                // remain. The statement and cache procedure are the same as above.
                var transactionDiscounts = transactions.SelectMany( t => t.Discounts );
                if ( transactionDiscounts.Any() ) {
                    if ( this.isCachingEnabled ) {
                        result = this.Execute( "EXEC [ParserCache].[InsertDiscounts] @TransactionDiscounts;"
                            , PARAMS.PrepareCache( this.ProcessID, transactionDiscounts )
                            , this.cacheConnectionString
                            );
                    }
                    else {
                        result = this.Write( "INSERT INTO\n\t[Transaction].[TransactionDiscounts]\n\t(\n\t\t[TransactionID]\n        , [DiscountID]\n        , [Amount]\n        , [Quantity]\n\t\t, [DiscountOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n\t)\nSELECT\n\t[TransactionID]\n    , [DiscountID]\n\t, [Amount]\n    , [Quantity]\n\t, [DiscountOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , NULL\nFROM\n\t@TransactionDiscounts;"
                            , PARAMS.Prepare( this.ProcessID, transactionDiscounts )
                            );
                    }
                    if ( result ) {
                        logger.Trace( $"{this.type}: Discounts in transactions ({transactionDiscounts.Count()}) have been written.", this.ParserType, this.ProcessID );
                    }
                    else {
                        logger.Error( $"{this.type}: Discounts in transactions have not been written.", this.ParserType, this.ProcessID );
                        return false;
                    }
                }
            }

            {
                // Corrected items come from each DeletedProducts entry's Item, are flattened with
                // their nested items the same way, and are written in the same four passes. With
                // caching they go to [ParserCache].[InsertDeletedProducts]. The block runs even
                // when a transaction has no current products.
                var deletedProducts = transactions.SelectMany( t => t.DeletedProducts ).Select( x => x.Item ).Flatten( p => p.Products );
                if ( deletedProducts.Any() ) {
                    var pm = deletedProducts.Where( p => p.Parent == null && !p.Product.IsQualifier );
                    if ( pm.Any() ) {
                        if ( this.isCachingEnabled ) {
                            result = this.Execute( "EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;"
                                , PARAMS.PrepareCache( this.ProcessID, pm )
                                , this.cacheConnectionString
                                );
                        }
                        else {
                            // This insert differs from the one for current items only in writing 1
                            // to IsCorrected and adding CorrectionTypeID. Current and corrected
                            // items therefore share one table and are told apart by that flag.
                            result = this.Write<ProductItem>( FACTORY.Update<ProductItem>, "INSERT INTO\n\t[Transaction].[TransactionProducts]\n\t(\n\t\t[TransactionID]\n        , [ProductID]\n\t\t, [Amount]\n        , [Price]\n        , [Quantity]\n\t\t, [ProductOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n        , [CorrectionTypeID]\n\t)\nOUTPUT\n    [INSERTED].[TransactionProductID]\n    , [INSERTED].[TransactionID]\n    , [INSERTED].[ProductID]\n    , [INSERTED].[ProductOrder]\n    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]\nSELECT\n\t[TransactionID]\n    , [ProductID]\n\t, [Amount]\n    , [Price]\n    , [Quantity]\n\t, [ProductOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , 1\n    , [CorrectionTypeID]\nFROM\n\t@TransactionProducts;"
                                , PARAMS.Prepare( this.ProcessID, pm )
                                , pm
                                );
                        }
                        if ( result ) {
                            logger.Trace( $"{this.type}: Deleted products (products and meal sets) in transactions ({pm.Count()}) have been written.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Deleted products (products and meal sets) in transactions have not been written.", this.ParserType, this.ProcessID );
                            return false;
                        }
                    }

                    var pmc = deletedProducts.Where( p => p.Parent != null && !p.Product.IsQualifier );
                    if ( pmc.Any() ) {
                        if ( this.isCachingEnabled ) {
                            result = this.Execute( "EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;"
                                , PARAMS.PrepareCache( this.ProcessID, pmc )
                                , this.cacheConnectionString
                                );
                        }
                        else {
                            result = this.Write<ProductItem>( FACTORY.Update<ProductItem>, "INSERT INTO\n\t[Transaction].[TransactionProducts]\n\t(\n\t\t[TransactionID]\n        , [ProductID]\n\t\t, [Amount]\n        , [Price]\n        , [Quantity]\n\t\t, [ProductOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n        , [CorrectionTypeID]\n\t)\nOUTPUT\n    [INSERTED].[TransactionProductID]\n    , [INSERTED].[TransactionID]\n    , [INSERTED].[ProductID]\n    , [INSERTED].[ProductOrder]\n    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]\nSELECT\n\t[TransactionID]\n    , [ProductID]\n\t, [Amount]\n    , [Price]\n    , [Quantity]\n\t, [ProductOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , 1\n    , [CorrectionTypeID]\nFROM\n\t@TransactionProducts;"
                                , PARAMS.Prepare( this.ProcessID, pmc )
                                , pmc
                                );
                        }
                        if ( result ) {
                            logger.Trace( $"{this.type}: Deleted products (in meal sets) in transactions ({pmc.Count()}) have been written.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Deleted products (in meal sets) in transactions have not been written.", this.ParserType, this.ProcessID );
                            return false;
                        }
                    }

                    var pq = deletedProducts.Where( p => p.Parent == null && p.Product.IsQualifier );
                    if ( pq.Any() ) {
                        if ( this.isCachingEnabled ) {
                            result = this.Execute( "EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;"
                                , PARAMS.PrepareCache( this.ProcessID, pq )
                                , this.cacheConnectionString
                                );
                        }
                        else {
                            result = this.Write<ProductItem>( FACTORY.Update<ProductItem>, "INSERT INTO\n\t[Transaction].[TransactionProducts]\n\t(\n\t\t[TransactionID]\n        , [ProductID]\n\t\t, [Amount]\n        , [Price]\n        , [Quantity]\n\t\t, [ProductOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n        , [CorrectionTypeID]\n\t)\nOUTPUT\n    [INSERTED].[TransactionProductID]\n    , [INSERTED].[TransactionID]\n    , [INSERTED].[ProductID]\n    , [INSERTED].[ProductOrder]\n    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]\nSELECT\n\t[TransactionID]\n    , [ProductID]\n\t, [Amount]\n    , [Price]\n    , [Quantity]\n\t, [ProductOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , 1\n    , [CorrectionTypeID]\nFROM\n\t@TransactionProducts;"
                                , PARAMS.Prepare( this.ProcessID, pq )
                                , pq
                                );
                        }
                        if ( result ) {
                            logger.Trace( $"{this.type}: Deleted products (qualifiers) in transactions ({pq.Count()}) have been written.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Deleted products (qualifiers) in transactions have not been written.", this.ParserType, this.ProcessID );
                            return false;
                        }
                    }

                    var pqq = deletedProducts.Where( p => p.Parent != null && p.Product.IsQualifier );
                    if ( pqq.Any() ) {
                        if ( this.isCachingEnabled ) {
                            result = this.Execute( "EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;"
                                , PARAMS.PrepareCache( this.ProcessID, pqq )
                                , this.cacheConnectionString
                                );
                        }
                        else {
                            result = this.Write<ProductItem>( FACTORY.Update<ProductItem>, "INSERT INTO\n\t[Transaction].[TransactionProducts]\n\t(\n\t\t[TransactionID]\n        , [ProductID]\n\t\t, [Amount]\n        , [Price]\n        , [Quantity]\n\t\t, [ProductOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n        , [CorrectionTypeID]\n\t)\nOUTPUT\n    [INSERTED].[TransactionProductID]\n    , [INSERTED].[TransactionID]\n    , [INSERTED].[ProductID]\n    , [INSERTED].[ProductOrder]\n    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]\nSELECT\n\t[TransactionID]\n    , [ProductID]\n\t, [Amount]\n    , [Price]\n    , [Quantity]\n\t, [ProductOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , 1\n    , [CorrectionTypeID]\nFROM\n\t@TransactionProducts;"
                                , PARAMS.Prepare( this.ProcessID, pqq )
                                , pqq
                                );
                        }
                        if ( result ) {
                            logger.Trace( $"{this.type}: Deleted products (qualifiers) in transactions ({pqq.Count()}) have been written.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Deleted products (qualifiers) in transactions have not been written.", this.ParserType, this.ProcessID );
                            return false;
                        }
                    }

                    // Discounts attached to corrected items are stored with IsCorrected 1. The
                    // cache call passes true as a third argument to PrepareCache, as the other
                    // corrected-row cache calls do.
                    var productDiscounts = deletedProducts.SelectMany( p => p.Discounts );

                    if ( productDiscounts.Any() ) {
                        if ( this.isCachingEnabled ) {
                            result = this.Execute( "EXEC [ParserCache].[InsertDeletedDiscounts] @TransactionDiscounts;"
                                , PARAMS.PrepareCache( this.ProcessID, productDiscounts, true )
                                , this.cacheConnectionString
                                );
                        }
                        else {
                            result = this.Write( "INSERT INTO\n\t[Transaction].[TransactionDiscounts]\n\t(\n\t\t[TransactionID]\n        , [DiscountID]\n        , [Amount]\n        , [Quantity]\n\t\t, [DiscountOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n\t)\nSELECT\n\t[TransactionID]\n    , [DiscountID]\n\t, [Amount]\n    , [Quantity]\n\t, [DiscountOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , 1\nFROM\n\t@TransactionDiscounts;"
                                , PARAMS.Prepare( this.ProcessID, productDiscounts )
                                );
                        }
                        if ( result ) {
                            logger.Trace( $"{this.type}: Deleted product discounts in transactions ({productDiscounts.Count()}) have been written.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Deleted product discounts in transactions have not been written.", this.ParserType, this.ProcessID );
                            return false;
                        }
                    }
                }

                {
                    // Tax items of all transactions go in one batch with no parent link. An empty
                    // set skips the step and leaves result as it was.
                    var taxes = transactions.SelectMany( t => t.Taxes );
                    if ( taxes.Any() ) {
                        if ( this.isCachingEnabled ) {
                            result = this.Execute( "EXEC [ParserCache].[InsertTaxes] @TransactionTaxes;"
                                , PARAMS.PrepareCache( this.ProcessID, taxes )
                                , this.cacheConnectionString
                                );
                        }
                        else {
                            result = this.Write( "INSERT INTO\n\t[Transaction].[TransactionTaxes]\n\t(\n\t\t[TransactionID]\n        , [TaxID]\n\t\t, [Amount]\n\t\t, [TaxOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t    , [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n\t)\nSELECT\n\t[TransactionID]\n    , [TaxID]\n\t, [Amount]\n\t, [TaxOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\nFROM\n\t@TransactionTaxes"
                                , PARAMS.Prepare( this.ProcessID, taxes )
                                );
                        }
                        if ( result ) {
                            logger.Trace( $"{this.type}: Tax items in transactions ({taxes.Count()}) have been written.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Tax items in transactions have not been written.", this.ParserType, this.ProcessID );
                            return false;
                        }
                    }
                }

                {
                    // Payment items are written after any Amount or Change above 214748.3647 has
                    // been brought down. Tip is not checked.
                    var paymentItems = transactions.SelectMany( t => t.Payments );
                    if ( paymentItems.Any() ) {
                        // Where is deferred, so Any and the foreach each test every payment again.
                        // The loop changes the same objects that PARAMS.Prepare or PrepareCache
                        // reads next, so the reduced amounts are the ones stored.
                        var overflowPayments = paymentItems.Where( p => p.Amount > 214748.3647m ||
                                                                        p.Change > 214748.3647m
                                                                        );
                        if ( overflowPayments.Any() ) {
                            foreach ( var overflowPayment in overflowPayments ) {
                                if ( overflowPayment.Amount > 214748.3647m ) {
                                    var amount = overflowPayment.Amount;
                                    // The value is lowered in steps of 214748.3647 until it is no
                                    // longer above that number. Example: an Amount of 500000
                                    // becomes 285251.6353 after one step and 70503.2706 after two,
                                    // and the error log shows both the old and the new value. A
                                    // value of exactly 214748.3647 is left as is.
                                    while ( overflowPayment.Amount > 214748.3647m ) {
                                        overflowPayment.Amount -= 214748.3647m;
                                    }
                                    logger.Error( $"{this.type}: Arithmetic overflow on Payment item on Amount in transaction: {overflowPayment.Transaction.ID}. Changed from {amount:#,0.00} to {overflowPayment.Amount:#,0.00}.", this.ParserType, this.ProcessID );
                                }
                                if ( overflowPayment.Change > 214748.3647m ) {
                                    var change = overflowPayment.Change;
                                    while ( overflowPayment.Change > 214748.3647m ) {
                                        overflowPayment.Change -= 214748.3647m;
                                    }
                                    logger.Error( $"{this.type}: Arithmetic overflow on Payment item on Change in transaction: {overflowPayment.Transaction.ID}. Changed from {change:#,0.00} to {overflowPayment.Change:#,0.00}.", this.ParserType, this.ProcessID );
                                }
                            }
                        }
                        // result is reset so that it reflects only this payment write, then set by
                        // whichever branch runs.
                        result = false;
                        if ( this.isCachingEnabled ) {
                            result = this.Execute( "EXEC [ParserCache].[InsertPayments] @TransactionPayments;"
                                , PARAMS.PrepareCache( this.ProcessID, paymentItems )
                                , this.cacheConnectionString
                                );
                        }
                        else {
                            // IsCorrected is written as NULL for current payments, as for current
                            // product and discount rows.
                            result = this.Write( "INSERT INTO\n\t[Transaction].[TransactionPayments]\n\t(\n\t\t[TransactionID]\n        , [PaymentID]\n\t\t, [Amount]\n\t\t, [PaymentOrder]\n        , [Change]\n\t\t, [Tip]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t    , [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [IsCorrected]\n\t)\nSELECT\n\t[TransactionID]\n    , [PaymentID]\n\t, [Amount]\n\t, [PaymentOrder]\n    , [Change]\n\t, [Tip]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , NULL\nFROM\n\t@TransactionPayments"
                                , PARAMS.Prepare( this.ProcessID, paymentItems )
                                );
                        }
                        if ( result ) {
                            logger.Trace( $"{this.type}: Payment items in transactions ({paymentItems.Count()}) have been written.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Payment items in transactions have not been written.", this.ParserType, this.ProcessID );
                            return false;
                        }
                    }

                    {
                        // Corrected payments come from each DeletedPayments entry's PaymentItem.
                        // They get the same overflow reduction and are stored with IsCorrected 1,
                        // or sent to [ParserCache].[InsertDeletedPayments] when caching is on.
                        var deletedPayments = transactions.SelectMany( t => t.DeletedPayments ).Select( x => x.PaymentItem );
                        if ( deletedPayments.Any() ) {
                            var overflowPayments = deletedPayments.Where( p => p.Amount > 214748.3647m ||
                                                                                p.Change > 214748.3647m
                                                                                );
                            if ( overflowPayments.Any() ) {
                                foreach ( var overflowPayment in overflowPayments ) {
                                    if ( overflowPayment.Amount > 214748.3647m ) {
                                        var amount = overflowPayment.Amount;
                                        while ( overflowPayment.Amount > 214748.3647m ) {
                                            overflowPayment.Amount -= 214748.3647m;
                                        }
                                        logger.Error( $"{this.type}: Arithmetic overflow on Deleted payment item on Amount in transaction: {overflowPayment.Transaction.ID}. Changed from {amount:#,0.00} to {overflowPayment.Amount:#,0.00}.", this.ParserType, this.ProcessID );
                                    }
                                    if ( overflowPayment.Change > 214748.3647m ) {
                                        var change = overflowPayment.Change;
                                        while ( overflowPayment.Change > 214748.3647m ) {
                                            overflowPayment.Change -= 214748.3647m;
                                        }
                                        logger.Error( $"{this.type}: Arithmetic overflow on Deleted payment item on Change in transaction: {overflowPayment.Transaction.ID}. Changed from {change:#,0.00} to {overflowPayment.Change:#,0.00}.", this.ParserType, this.ProcessID );
                                    }
                                }
                            }
                            result = false;
                            if ( this.isCachingEnabled ) {
                                result = this.Execute( "EXEC [ParserCache].[InsertDeletedPayments] @TransactionPayments;"
                                    , PARAMS.PrepareCache( this.ProcessID, deletedPayments, true )
                                    , this.cacheConnectionString
                                    );
                            }
                            else {
                                result = this.Write( "INSERT INTO\n\t[Transaction].[TransactionPayments]\n\t(\n\t\t[TransactionID]\n        , [PaymentID]\n\t\t, [Amount]\n\t\t, [PaymentOrder]\n        , [Change]\n\t\t, [Tip]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t    , [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [IsCorrected]\n\t)\nSELECT\n\t[TransactionID]\n    , [PaymentID]\n\t, [Amount]\n\t, [PaymentOrder]\n    , [Change]\n\t, [Tip]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , 1\nFROM\n\t@TransactionPayments"
                                    , PARAMS.Prepare( this.ProcessID, deletedPayments )
                                    );
                            }
                            if ( result ) {
                                logger.Trace( $"{this.type}: Deleted payment items in transactions ({deletedPayments.Count()}) have been written.", this.ParserType, this.ProcessID );
                            }
                            else {
                                logger.Error( $"{this.type}: Deleted payment items in transactions have not been written.", this.ParserType, this.ProcessID );
                                return false;
                            }
                        }
                    }

                    {
                        // Corrected transaction discounts come from DeletedDiscounts entries and
                        // follow the same pattern with IsCorrected 1. They are separate from the
                        // discounts of corrected products written earlier.
                        var deletedDiscounts = transactions.SelectMany( t => t.DeletedDiscounts ).Select( x => x.DiscountItem );
                        if ( deletedDiscounts.Any() ) {
                            if ( this.isCachingEnabled ) {
                                result = this.Execute( "EXEC [ParserCache].[InsertDeletedDiscounts] @TransactionDiscounts;"
                                    , PARAMS.PrepareCache( this.ProcessID, deletedDiscounts, true )
                                    , this.cacheConnectionString
                                    );
                            }
                            else {
                                result = this.Write( "INSERT INTO\n\t[Transaction].[TransactionDiscounts]\n\t(\n\t\t[TransactionID]\n        , [DiscountID]\n        , [Amount]\n        , [Quantity]\n\t\t, [DiscountOrder]\n        , [LocationID]\n        , [RegisterID]\n        , [EmployeeID]\n        , [TypeID]\n        , [BusinessDayKey]\n\t\t, [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [CreatedBy]\n        , [ParentID]\n        , [IsCorrected]\n\t)\nSELECT\n\t[TransactionID]\n    , [DiscountID]\n\t, [Amount]\n    , [Quantity]\n\t, [DiscountOrder]\n    , [LocationID]\n    , [RegisterID]\n    , [EmployeeID]\n    , [TypeID]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , @ProcessID\n    , [ParentID]\n    , 1\nFROM\n\t@TransactionDiscounts;"
                                    , PARAMS.Prepare( this.ProcessID, deletedDiscounts )
                                    );
                            }
                            if ( result ) {
                                logger.Trace( $"{this.type}: Deleted discounts in transactions ({deletedDiscounts.Count()}) have been written.", this.ParserType, this.ProcessID );
                            }
                            else {
                                logger.Error( $"{this.type}: Deleted discounts in transactions have not been written.", this.ParserType, this.ProcessID );
                                return false;
                            }
                        }
                    }

                    {
                        // Receipts are upserted into TransactionReceipts on the main connection
                        // whether or not caching is on. A match on BusinessDayKey and
                        // TransactionID replaces Body, the business keys and Comment.
                        var receipts = transactions.Select( t => t.Receipt ).Where( r => r != null );
                        if ( receipts.Any() ) {
                            result = this.Write( "MERGE INTO\n\t[Transaction].[TransactionReceipts] AS [TR]\nUSING\n\t@Receipts AS [R]\nON\n    [TR].[BusinessDayKey] = [R].[BusinessDayKey]\n    AND\n\t[TR].[TransactionID] = [R].[TransactionID]\nWHEN MATCHED THEN\n\tUPDATE\n\t\tSET\n\t\t\t[Body] = [R].[Body]\n\t\t\t, [ModifiedOn] = GETDATE()\n\t\t\t, [ModifiedBy] = @ProcessID\n            , [BusinessDayKey] = [R].[BusinessDayKey]\n\t        , [BusinessTimeKey] = [R].[BusinessTimeKey]\n            , [Comment] = [R].[Comment]\nWHEN NOT MATCHED THEN\n\tINSERT\n\t(\n\t\t[TransactionID]\n\t\t, [Body]\n\t\t, [CreatedBy]\n        , [BusinessDayKey]\n\t    , [BusinessTimeKey]\n        , [Comment]\n\t)\n\tVALUES\n\t(\n\t\t[TransactionID]\n\t\t, [Body]\n\t\t, @ProcessID\n        , [BusinessDayKey]\n\t    , [BusinessTimeKey]\n        , [Comment]\n\t);"
                                , PARAMS.Prepare( this.ProcessID, receipts )
                                );
                            if ( result ) {
                                logger.Trace( $"{this.type}: Receipts in transactions ({receipts.Count()}) have been written.", this.ParserType, this.ProcessID );
                            }
                            else {
                                logger.Error( $"{this.type}: Receipts items in transactions have not been written.", this.ParserType, this.ProcessID );
                                return false;
                            }
                        }
                    }

                    {
                        // All actions of the batch are inserted together. Without caching, the old
                        // action rows of matched transactions were deleted above, except for
                        // transactions whose only action is a TransactionServedAction.
                        var transactionActions = transactions.SelectMany( t => t.Actions );
                        if ( transactionActions.Any() ) {
                            result = false;
                            if ( this.isCachingEnabled ) {
                                result = this.Execute( "EXEC [ParserCache].[InsertActions] @TransactionActions;"
                                    , PARAMS.PrepareCache( this.ProcessID, transactionActions )
                                    , this.cacheConnectionString
                                    );
                            }
                            else {
                                result = this.Write( "INSERT INTO\n    [Transaction].[TransactionActions]\n    (\n        [TransactionID]\n        , [ActionID]\n        , [EmployeeID]\n        , [RegisterID]\n        , [LocationID]\n        , [TypeID]\n        , [Count]\n        , [Order]\n        , [Description]        \n        , [Value]\n        , [ValueID]\n        , [Duration]\n        , [BusinessDayKey]\n        , [BusinessTimeKey]\n        , [BusinessTimeExtKey]\n        , [ActionDateTime]\n        , [VideoDateTime]\n        , [CreatedBy]\n    )\nSELECT\n    [TransactionID]\n    , [ActionID]\n    , [EmployeeID]\n    , [RegisterID]\n    , [LocationID]\n    , [TypeID]\n    , [Count]\n    , [Order]\n    , [Description]     \n    , [Value]\n    , [ValueID]\n    , [Duration]\n    , [BusinessDayKey]\n\t, [BusinessTimeKey]\n    , [BusinessTimeExtKey]\n    , [ActionDateTime]\n    , [VideoDateTime]\n    , @ProcessID\nFROM\n    @TransactionActions;"
                                    , PARAMS.Prepare( this.ProcessID, transactionActions )
                                    );
                            }
                            if ( result ) {
                                logger.Trace( $"{this.type}: Actions in transactions ({transactionActions.Count()}) have been written.", this.ParserType, this.ProcessID );
                            }
                            else {
                                logger.Error( $"{this.type}: Actions in transactions have not been written.", this.ParserType, this.ProcessID );
                                return false;
                            }
                        }
                    }

                    {
                        // Properties rows are written only for transactions that have a manual
                        // product among their direct product items, or any deleted product or
                        // deleted discount; nested items are not checked for IsManualProduct.
                        // PrepareProperties builds the @TransactionProperties rows. The MERGE on
                        // BusinessDayKey and TransactionID replaces every counter of an existing
                        // row.
                        var properties = transactions.Where( t => t.Products.Any( x => x.IsManualProduct ) ||
                                                                  t.DeletedProducts.Any() ||
                                                                  t.DeletedDiscounts.Any()
                                                                  );
                        if ( properties.Any() ) {
                            result = this.Write( @"MERGE INTO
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
                            , [ModifiedOn] = GETUTCDATE()
                            , [ModifiedBy] = @ProcessID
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
                , [CreatedOn]
                , [CreatedBy]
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
                , GETUTCDATE()
                , @ProcessID
                );"
        , PARAMS.PrepareProperties( this.ProcessID, properties )
        );
                            if ( result ) {
                                logger.Trace( $"{this.type}: Transaction properties ({properties.Count()}) have been written.", this.ParserType, this.ProcessID );
                            }
                            else {
                                logger.Error( $"{this.type}: Transaction properties have not been written.", this.ParserType, this.ProcessID );
                                return false;
                            }
                        }
                    }

                    // With caching on, the batch's transaction IDs are passed with @ProcessID to
                    // [ParserCache].[ReleaseDefinitions], the step paired with the earlier
                    // InsertDefinitions call. If any earlier step returned false, this call is
                    // never reached.
                    if ( this.isCachingEnabled ) {
                        result = this.Execute( "EXEC [ParserCache].[ReleaseDefinitions] @ProcessID, @Keys;"
                            , PARAMS.TRANSACTION.Ids( this.ProcessID, transactions )
                            , this.cacheConnectionString
                            );

                        if ( result ) {
                            logger.Trace( $"{this.type}: Transactions definitions ({transactions.Count()}) have been updated.", this.ParserType, this.ProcessID );
                        }
                        else {
                            logger.Error( $"{this.type}: Transaction definitions have not been updated.", this.ParserType, this.ProcessID );
                            return false;
                        }
                    }
                    // Reached only when every step that ran succeeded. Steps with nothing to write
                    // are skipped and do not affect the result.
                    return true;
                }
            }
        }
    }
}
