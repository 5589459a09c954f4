using System.Collections.Generic;
using System.Collections.ObjectModel;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.BriteFen.Objects.Parsers.Results
{
    /// <summary>
    /// Base class for parser output. Every collection is read-only as a property but mutable in its
    /// contents.
    /// </summary>
    public abstract class ParserResult
    {
        public ParserResult(ParserType parser)
        {
            Parser = parser;

            Locations = new Collection<Location>();
            Controllers = new Collection<Controller>();
            Registers = new Collection<Register>();
            Employees = new Collection<Employee>();
            Managers = new Collection<Manager>();
            Transactions = new Collection<Transaction>();
        }

        /// <summary>
        /// The new result shares the other result's collections by reference. An add through either
        /// result shows up in both. The lists made by the chained constructor are replaced. Parser
        /// is set to the same value in both places.
        /// </summary>
        public ParserResult(ParserResult parserResult, ParserType parserType)
            : this(parserType)
        {
            Parser = parserType;

            Locations = parserResult.Locations;
            Controllers = parserResult.Controllers;
            Registers = parserResult.Registers;
            Employees = parserResult.Employees;
            Managers = parserResult.Managers;
            Transactions = parserResult.Transactions;
        }

        /// <summary>
        /// Gets the parser type.
        /// </summary>
        public ParserType Parser { get; }

        /// <summary>
        /// Gets the message locations.
        /// </summary>
        public ICollection<Location> Locations { get; }

        /// <summary>
        /// Gets the message controllers.
        /// </summary>
        public ICollection<Controller> Controllers { get; }

        /// <summary>
        /// Gets the message registers.
        /// </summary>
        public ICollection<Register> Registers { get; }

        /// <summary>
        /// Gets the message employees.
        /// </summary>
        public ICollection<Employee> Employees { get; }

        /// <summary>
        /// Gets the message managers.
        /// </summary>
        public ICollection<Manager> Managers { get; }

        /// <summary>
        /// Gets the message transactions.
        /// </summary>
        public ICollection<Transaction> Transactions { get; }
    }
}
