/*
 * Extends the transaction parser result with seven more collections: time clocks, cash operations,
 * actions, employee events, reports, sensors and sensor events. Each one is created empty in the
 * constructor and exposed get-only, so callers add to these lists rather than replace them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.EmployeeEvents;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Sensors;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Parsers.Results
{
    public class DataParserResult : TransactionParserResult
    {
        public ICollection<TimeClock> TimeClocks { get; }

        public ICollection<CashOperation> CashOperations { get; }

        /// <summary>
        /// Actions holds Transaction objects in a list of its own.
        /// </summary>
        public ICollection<Transaction> Actions { get; }

        public ICollection<EmployeeEvent> EmployeeEvents { get; }

        public ICollection<Report> Reports { get; }

        /// <summary>
        /// Typed as the Sensor of the Locations namespace, written out in full, while SensorEvent
        /// comes from the imported Sensors namespace.
        /// </summary>
        public ICollection<Locations.Sensor> Sensors { get; }

        public ICollection<SensorEvent> SensorEvents { get; }

        public DataParserResult(ParserType parser)
            : base(parser)
        {
            TimeClocks = new List<TimeClock>();
            CashOperations = new List<CashOperation>();
            Actions = new List<Transaction>();
            EmployeeEvents = new List<EmployeeEvent>();
            Reports = new List<Report>();
            SensorEvents = new List<SensorEvent>();
            Sensors = new List<Locations.Sensor>();
        }
    }
}
