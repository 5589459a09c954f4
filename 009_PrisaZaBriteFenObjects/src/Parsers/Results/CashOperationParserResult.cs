namespace PrisaZa.BriteFen.Objects.Parsers.Results
{
    #region NamespaceReferences
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;

    using PrisaZa.BriteFen.Objects.CashOperations;
    using PrisaZa.BriteFen.Objects.Locations;
    using PrisaZa.BriteFen.Objects.Payments;
    using PrisaZa.BriteFen.Objects.Registers;
    #endregion

    /// <summary>
    /// Represents what data should be written to the quabeTra Database.
    /// </summary>
    /// <remarks>
    /// Frequently a parser will produce more than one record.
    /// <para>The target of a mapping can point to an instance of any POCO defined in the quabeTra Database (ezK360 system).</para>
    /// </remarks>
    public class CashOperationParserResult : ParserResult
    {
        /// <summary>
        /// Starts every collection empty so parsers can add records at once. A result with nothing
        /// parsed then reports zero of each instead of null.
        /// </summary>
        public CashOperationParserResult(ParserType parser)
            : base(parser)
        {
            this.CashOperations = new Collection<CashOperation>();
            this.Payments = new Collection<PrisaZa.BriteFen.Objects.Payments.Payment>();
            LocationPayments = new Collection<Tuple<Location, PrisaZa.BriteFen.Objects.Payments.Payment>>();
            RegisterEvents = new Collection<RegisterEvent>();
        }

        /// <summary>
        /// LocationPayments, CashOperations and Payments have no setter, so only constructors of
        /// this class can assign them. This one starts every collection empty, as the other
        /// constructor does.
        /// </summary>
        public CashOperationParserResult(ParserResult parserResult, ParserType parserType) : base(parserResult, parserType)
        {
            this.CashOperations = new Collection<CashOperation>();
            this.Payments = new Collection<PrisaZa.BriteFen.Objects.Payments.Payment>();
            LocationPayments = new Collection<Tuple<Location, PrisaZa.BriteFen.Objects.Payments.Payment>>();
            RegisterEvents = new Collection<RegisterEvent>();
        }


        /// <summary>
        /// Gets the collection of 'LocationPayment'.  A single result can produce zero or more instances of Payments objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped Payment objects from the Parser.</value>
        public ICollection<Tuple<Location, Payment>> LocationPayments { get; }

        /// <summary>
        /// Gets the collection of 'CashOperations'.  A single result can produce zero or more instances of CashOperations objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped CashOperationss objects from the Parser.</value>
        public ICollection<CashOperation> CashOperations { get; }

        /// <summary>
        /// Gets the collection of 'Payment'.  A single result can produce zero or more instances of Payments objects that need to be written to the EZ360 Database.
        /// </summary>
        /// <value>The collection of Mapped Payment objects from the Parser.</value>
        public ICollection<PrisaZa.BriteFen.Objects.Payments.Payment> Payments { get; }

        /// <summary>
        /// Gets or sets the register events for a specific transaction parser result.
        /// </summary>
        /// <value>
        /// The register events.
        /// </value>
        public ICollection<RegisterEvent> RegisterEvents { get; set; }

        /// <summary>
        /// The summary holds only the type name and Parser and reads no collection, so it works
        /// whichever constructor built the instance. Example: [CashOperationParserResult:
        /// Parser=...].
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("[{0}: Parser={1}]", this.GetType().Name, this.Parser);
            return sb.ToString();
        }
    }
}
