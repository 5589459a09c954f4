/*
 * Reads transactions through SQL queries and table-valued parameters built by SqlParameterFactory,
 * all run with NOLOCK hints. Two methods return only key columns for batches: ReadTransactionsIds
 * filters by update criteria, and ReadMatchingInitialSales matches incoming transactions of type
 * 21. ReadTransaction loads one transaction header, then its products, discounts, payments and
 * taxes. It resolves each reference ID through the repository's lookup collections and links every
 * item back to the header.
 */
namespace PrisaZa.BriteFen.Database.Repository2 {
    using Dapper;
    using PrisaZa.BriteFen.Objects;
    using PrisaZa.BriteFen.Objects.Discounts;
    using PrisaZa.BriteFen.Objects.Payments;
    using PrisaZa.BriteFen.Objects.Products;
    using PrisaZa.BriteFen.Objects.Taxes;
    using PrisaZa.BriteFen.Objects.Parsers.Events;
    using System.Collections.Generic;
    using System.Linq;
    using PrisaZa.BriteFen.Objects.Transactions;

    public partial class SalesDbContext {
        public IEnumerable<( long TransactionID, int BusinessDayKey )> ReadTransactionsIds( IGrouping<TransactionType, KeyValuePair<TransactionOrigin, TransactionType>> transactionTypeUpdate ) {
            var sql = @"
                SELECT
                    [T].[TransactionID],
                    [T].[BusinessDayKey]
                FROM
                    [Transaction].[Transactions] AS [T] WITH(nolock)
                INNER JOIN
                    @TransactionUpdate AS [X]
                ON
	                [T].[BusinessDayKey] = [X].[BusinessDayKey]
	                AND
	                [T].[LocationID] = [X].[LocationID]
                    AND
                    ([X].[RegisterID] IS NULL OR [T].[RegisterID] = [X].[RegisterID])
                    AND
                    ([X].[Number] IS NULL OR [T].[Number] = [X].[Number])
                    AND
                    ([X].[Date] IS NULL OR [T].[Date] = [X].[Date])
                    AND
                    ([X].[OriginalID] IS NULL OR [T].[OriginalID] = [X].[OriginalID])
                    AND
                    ([X].[TypeID] IS NULL OR [T].[TypeID] = [X].[TypeID])
                WHERE [T].[Date] < [X].[UpperDateLimitForTransactionOrigin]
                ;";

            // AsList materializes the rows, so the query runs before this method returns.
            return Read<( long TransactionID, int BusinessDayKey )>( sql, SqlParameterFactory.TransactionSelectIds( ProcessID, transactionTypeUpdate ) ).AsList();
        }

        /// <summary>
        /// Looks up stored transactions with TypeID 21 that share business day, location, register,
        /// unique key and number with an incoming transaction. The incoming list is passed as the
        /// same table parameter used for transaction inserts.
        /// </summary>
        public IEnumerable<( long ID, int BusinessDayKey, long LocationID, long RegisterID, long UniqueKey, string Number )> ReadMatchingInitialSales( ICollection<Transaction> transactions ) {
            var sql = @"
SELECT
    [T].[TransactionID]
    , [T].[BusinessDayKey]
    , [T].[LocationID]
    , [T].[RegisterID]
    , [T].[UniqueKey]
    , [T].[Number]
FROM
    [Transaction].[Transactions] AS [T] WITH(nolock)
        INNER JOIN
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
                    [T].[Number] = [X].[Number]
WHERE [T].[TypeID] = 21;";

            return Read<( long ID, int BusinessDayKey, long LocationID, long RegisterID, long UniqueKey, string Number )>( sql, SqlParameterFactory.TransactionInsert( ProcessID, transactions ) ).AsList();
        }

        public Transaction ReadTransaction( Repository repository, ParserTransactionEventArgs e ) {
            // Each NULL parameter taken from the event disables its own filter. TOP(1) without
            // ORDER BY gives back one of the matching rows when several qualify.
            var sql =
@"
SELECT TOP( 1 )
    [TransactionID] AS [ID]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [Date]
    , [Gross]
    , [Net]
    , [Number]
    , [TypeID]
FROM
    [Transaction].[Transactions] WITH(nolock)
WHERE
    [BusinessDayKey] = @BusinessDayKey
    AND
    [LocationID] = @LocationID
    AND
	(@OriginalID IS NULL OR [OriginalID] = @OriginalID) 
    AND
	(@Number IS NULL OR [Number] = @Number)
	AND
	(@TransactionDate IS NULL OR [Date] = @TransactionDate)
    AND
    (@RegisterID IS NULL OR [RegisterID] = @RegisterID)
    AND
    (@TypeID IS NULL OR [TypeID] = @TypeID)
";
            // When no row matches, transaction stays null, the detail queries are skipped, and
            // null is returned.
            var transaction = ReadSingle<Transaction>( sql, SqlParameterFactory.TransactionSelectOne( ProcessID, e ) );

            if ( transaction != null ) {
                var transactionID = transaction.ID;
                var t_sql = "";
                // The same TransactionID parameter set is reused by all four detail queries below.
                var t_p = SqlParameterFactory.TransactionId( ProcessID, transactionID );

                t_sql = @"
SELECT
    [ProductID]
    , [TransactionProductID] AS [ID]
    , [Amount]
    , [Quantity]
    , [Price]
    , [ProductOrder] AS [Order]
    , [IsCorrected]
FROM
    [Transaction].[TransactionProducts] WITH(nolock)
WHERE
    [TransactionID] = @TransactionID;
";
                // With splitOn "ID", the leading ProductID column maps to the long argument and
                // the remaining columns fill the ProductItem. The product object is then taken
                // from the repository by that ID.
                var productItems = Read<long, ProductItem, ProductItem>( t_sql, t_p, splitOn: "ID", mapping: ( productId, productItem ) => {
                    var product = repository.Products[ productId ];
                    productItem.Product = product;
                    return productItem;
                } ).AsList();

                t_sql = @"
SELECT
    [DiscountID]
    , ISNULL( [ParentID], 0 ) AS [ParentID]
    , [TransactionDiscountID] AS [ID]
    , [Amount]
    , [Quantity]
    , [DiscountOrder] AS [Order]
    , [IsCorrected] 
FROM
    [Transaction].[TransactionDiscounts] WITH(nolock)
WHERE
    [TransactionID] = @TransactionID;
";
                // The row is split three ways: DiscountID, ParentID and the DiscountItem columns.
                // ISNULL turns a missing parent into 0, so the long argument never receives NULL,
                // and 0 means no parent. Any other parent becomes a new ProductItem carrying only
                // its ID, not one of the items loaded above.
                var discountItems = Read<long, long, DiscountItem, DiscountItem>( t_sql, t_p, splitOn: "ParentID, ID", mapping: ( discountId, parentId, discountItem ) => {
                    var discount = repository.Discounts[ discountId ];
                    discountItem.Discount = discount;
                    discountItem.Parent = ( parentId == 0 ) ? null : new ProductItem { ID = parentId };
                    return discountItem;
                } ).AsList();

                t_sql = @"
SELECT
    [PaymentID]
    , [TransactionPaymentID] AS [ID]
    , [Amount]
    , [Change]
    , [Tip]
    , [PaymentOrder] AS [Order]
    , [IsCorrected]
FROM
    [Transaction].[TransactionPayments] WITH(nolock)
WHERE
    [TransactionID] = @TransactionID;
";
                // Payment rows are mapped the same way as products, with the Payment object
                // resolved from the repository by PaymentID.
                var paymentItems = Read<long, PaymentItem, PaymentItem>( t_sql, t_p, splitOn: "ID", mapping: ( paymentId, paymentItem ) => {
                    var payment = repository.Payments[ paymentId ];
                    paymentItem.Payment = payment;
                    return paymentItem;
                } ).AsList();

                t_sql = @"
SELECT
    [TaxID]
    , [TransactionTaxID] AS [ID]
    , [Amount]
    , [TaxOrder] AS [Order]
FROM
    [Transaction].[TransactionTaxes] WITH(nolock)
WHERE
    [TransactionID] = @TransactionID;
";
                // Tax rows have no Change, Tip or IsCorrected columns. Only the Tax object, Amount
                // and Order are set here.
                var taxItems = Read<long, TaxItem, TaxItem>( t_sql, t_p, splitOn: "ID", mapping: ( taxId, taxItem ) => {
                    var tax = repository.Taxes[ taxId ];
                    taxItem.Tax = tax;
                    return taxItem;
                } ).AsList();

                // Each item gets its back-reference to the header before it is appended to the
                // header's collection, in the order the rows were read.
                for ( int i = 0; i < productItems.Count; i++ ) {
                    productItems[ i ].Transaction = transaction;
                    transaction.Products.Add( productItems[ i ] );
                }

                for ( int i = 0; i < discountItems.Count; i++ ) {
                    discountItems[ i ].Transaction = transaction;
                    transaction.Discounts.Add( discountItems[ i ] );
                }

                for ( int i = 0; i < paymentItems.Count; i++ ) {
                    paymentItems[ i ].Transaction = transaction;
                    transaction.Payments.Add( paymentItems[ i ] );
                }

                for ( int i = 0; i < taxItems.Count; i++ ) {
                    taxItems[ i ].Transaction = transaction;
                    transaction.Taxes.Add( taxItems[ i ] );
                }
            }

            return transaction;
        }
    }
}
