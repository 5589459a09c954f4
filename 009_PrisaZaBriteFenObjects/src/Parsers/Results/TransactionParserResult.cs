namespace PrisaZa.BriteFen.Objects.Parsers.Results
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using PrisaZa.BriteFen.Objects.Discounts;
    using PrisaZa.BriteFen.Objects.Locations;
    using PrisaZa.BriteFen.Objects.Payments;
    using PrisaZa.BriteFen.Objects.Products;
    using PrisaZa.BriteFen.Objects.Registers;
    using PrisaZa.BriteFen.Objects.Splits;
    using PrisaZa.BriteFen.Objects.Tables;
    using PrisaZa.BriteFen.Objects.Taxes;
    using PrisaZa.BriteFen.Objects.Transactions;

    /// <summary>
    /// Represents what data should be written to the quabeTra Database.
    /// </summary>
    /// <remarks>
    /// Frequently a parser will produce more than one record.
    /// <para>The target of a mapping can point to an instance of any POCO defined in the quabeTra Database (ezK360 system).</para>
    /// </remarks>
    public class TransactionParserResult : ParserResult
    {
        /// <summary>
        /// Starts every collection and the dictionary empty so parsers can add to them at once.
        /// VerifyInitialSalesBeforeWrite is not set here and so starts false.
        /// </summary>
        public TransactionParserResult(ParserType parser) : base(parser)
        {
            // Collection<T> keeps order and duplicates. The same product paired with two locations
            // gives two entries here, apart from the plain Products list.
            LocationProducts = new Collection<Tuple<Location, Product>>();
            LocationDiscounts = new Collection<Tuple<Location, Discount>>();
            LocationPayments = new Collection<Tuple<Location, Payment>>();
            ProductCategories = new Collection<ProductCategory>();
            ProductSubcategories = new Collection<ProductSubCategory>();
            Products = new Collection<Product>();
            DiscountCategories = new Collection<DiscountCategory>();
            Discounts = new Collection<Discount>();
            Payments = new Collection<Payment>();
            Taxes = new Collection<Tax>();
            OtherTransactions = new Collection<Transaction>();
            // UpdatedTransactions, Splits, RegisterEvents and TransactionTypeUpdate have setters,
            // so a caller may replace these instances with its own or with null. The other
            // collections always keep the instances assigned by a constructor.
            UpdatedTransactions = new Collection<TransactionAddendum>();
            Tables = new Collection<Table>();
            Splits = new Collection<TransactionSplit>();
            RegisterEvents = new Collection<RegisterEvent>();
            // Keyed by TransactionOrigin, so one origin holds one type. Add with an origin already
            // present throws, while the indexer replaces the earlier type.
            TransactionTypeUpdate = new Dictionary<TransactionOrigin, TransactionType>();
        }

        /// <summary>
        /// Only constructors of this class can assign the get-only collections, from
        /// LocationProducts through OtherTransactions. This one starts every collection and the
        /// dictionary empty, as the other constructor does.
        /// </summary>
        public TransactionParserResult(ParserResult parserResult, ParserType parserType) : base(parserResult, parserType)
        {
            LocationProducts = new Collection<Tuple<Location, Product>>();
            LocationDiscounts = new Collection<Tuple<Location, Discount>>();
            LocationPayments = new Collection<Tuple<Location, Payment>>();
            ProductCategories = new Collection<ProductCategory>();
            ProductSubcategories = new Collection<ProductSubCategory>();
            Products = new Collection<Product>();
            DiscountCategories = new Collection<DiscountCategory>();
            Discounts = new Collection<Discount>();
            Payments = new Collection<Payment>();
            Taxes = new Collection<Tax>();
            OtherTransactions = new Collection<Transaction>();
            UpdatedTransactions = new Collection<TransactionAddendum>();
            Tables = new Collection<Table>();
            Splits = new Collection<TransactionSplit>();
            RegisterEvents = new Collection<RegisterEvent>();
            TransactionTypeUpdate = new Dictionary<TransactionOrigin, TransactionType>();
        }

        /// <summary>
        /// Gets the collection of 'LocationProducts'.  A single result can produce zero or more instances of LocationProducts objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped LocationProducts objects from the Parser.</value>
        public ICollection<Tuple<Location, Product>> LocationProducts { get; }

        /// <summary>
        /// Gets the collection of 'LocationDiscounts'.  A single result can produce zero or more instances of LocationDiscounts objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped LocationDiscounts objects from the Parser.</value>
        public ICollection<Tuple<Location, Discount>> LocationDiscounts { get; }

        /// <summary>
        /// Gets the collection of 'LocationPayment'.  A single result can produce zero or more instances of Payments objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped Payment objects from the Parser.</value>
        public ICollection<Tuple<Location, Payment>> LocationPayments { get; }

        /// <summary>
        /// Gets the collection of 'ProductCategories'.  A single result can produce zero or more instances of ProductCategory objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped ProductCategory objects from the Parser.</value>
        public ICollection<ProductCategory> ProductCategories { get; }

        /// <summary>
        /// Gets the collection of 'ProductSubcategories'.  A single result can produce zero or more instances of ProductSubcategories objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped ProductSubcategories objects from the Parser.</value>
        public ICollection<ProductSubCategory> ProductSubcategories { get; }

        /// <summary>
        /// Gets the collection of 'Products'.  A single result can produce zero or more instances of Products objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped Products objects from the Parser.</value>
        public ICollection<Product> Products { get; }

        /// <summary>
        /// Gets the collection of 'DiscountCategories'.  A single result can produce zero or more instances of DiscountCategories objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped DiscountCategories objects from the Parser.</value>
        public ICollection<DiscountCategory> DiscountCategories { get; }

        /// <summary>
        /// Gets the collection of 'Discounts'.  A single result can produce zero or more instances of Discounts objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped Discounts objects from the Parser.</value>
        public ICollection<Discount> Discounts { get; }

        /// <summary>
        /// Gets the collection of 'Payment'.  A single result can produce zero or more instances of Payments objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped Payment objects from the Parser.</value>
        public ICollection<Payment> Payments { get; }

        /// <summary>
        /// Gets the collection of 'Taxes'.  A single result can produce zero or more instances of Taxes objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped Taxes objects from the Parser.</value>
        public ICollection<Tax> Taxes { get; }

        /// <summary>
        /// Gets the collection of 'Tables'.  A single result can produce zero or more instances of Tables objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped Tables objects from the Parser.</value>
        public ICollection<Table> Tables { get; }

        /// <summary>
        /// Gets the collection of 'OtherTransactions'.  A single result can produce zero or more instances of OtherTransactions objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped OtherTransactions objects from the Parser.</value>
        public ICollection<Transaction> OtherTransactions { get; }

        /// <summary>
        /// Gets the collection of 'UpdatedTransactions'.  A single result can produce zero or more instances of UpdatedTransactions objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped UpdatedTransactions objects from the Parser.</value>
        public ICollection<TransactionAddendum> UpdatedTransactions { get; set; }

        /// <summary>
        /// Gets or sets the splits for the transaction parser result.
        /// </summary>
        public ICollection<TransactionSplit> Splits { get; set; }

        /// <summary>
        /// Gets or sets the dictionary of transactions types that need to be modified in the
        /// backend. This is needed when changes to the transaction type need to be made to 
        /// group transactions to originating transactions.
        /// </summary>
        public IDictionary<TransactionOrigin, TransactionType> TransactionTypeUpdate { get; set; }

        /// <summary>
        /// Gets or sets the register events for a specific transaction parser result.
        /// </summary>
        /// <value>
        /// The register events.
        /// </value>
        public ICollection<RegisterEvent> RegisterEvents { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to update the initial sales objects. This is important
        /// in POS types that implement LiveData transactions. This will update the initial sales days in MS.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the initial sales should be updated; otherwise, <c>false</c>.
        /// </value>
        public bool VerifyInitialSalesBeforeWrite { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override String ToString()
        {
            // Reads Count on every listed collection, so all of them must be non-null. Registers,
            // Employees, Managers and Transactions are not declared here and come from the base
            // class. Tables, Splits, UpdatedTransactions, RegisterEvents and TransactionTypeUpdate
            // are left out of the summary. Example: two products and one payment show as
            // Products=[2] and Payments=[1].
            return
                $"[{GetType().Name}: Parser={Parser} Registers=[{Registers.Count}], Employees=[{Employees.Count}], " +
                $"Managers=[{Managers.Count}], LocationProducts=[{LocationProducts.Count}], LocationDiscounts=[{LocationDiscounts.Count}], " +
                $"Transactions=[{Transactions.Count}], OtherTransactions=[{OtherTransactions.Count}], " +
                $"ProductCategories=[{ProductCategories.Count}], ProductSubcategories=[{ProductSubcategories.Count}], " +
                $"Products=[{Products.Count}], DiscountCategories=[{DiscountCategories.Count}], Discounts=[{Discounts.Count}], " +
                $"Payments=[{Payments.Count}], Taxes=[{Taxes.Count}]]";
        }
    }
}
