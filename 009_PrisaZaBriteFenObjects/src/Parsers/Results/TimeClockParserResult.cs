using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using PrisaZa.BriteFen.Objects.EmployeeEvents;
using PrisaZa.BriteFen.Objects.TimeClocks;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Parsers.Results
{
    /// <summary>
    /// Result of a time-clock parser. New employee events and updates to existing ones are held in
    /// separate lists.
    /// </summary>
    public class TimeClockParserResult : ParserResult
    {
        public TimeClockParserResult(ParserType parser)
            : base(parser)
        {
            TimeClocks = new Collection<TimeClock>();
            EmployeeEvents = new Collection<EmployeeEvent>();
            EmployeeEventsUpdates = new Collection<EmployeeEvent>();
        }

        /// <summary>
        /// Gets the comm time clocks.
        /// </summary>
        public ICollection<TimeClock> TimeClocks { get; }

        /// <summary>
        /// Gets the comm employee events.
        /// </summary>
        public ICollection<EmployeeEvent> EmployeeEvents { get; }

        /// <summary>
        /// Gets the comm employee events updates.
        /// </summary>
        public ICollection<EmployeeEvent> EmployeeEventsUpdates { get; set; }

        public override string ToString()
        {
            return $"[{GetType().Name}: Parser={Parser}]";
        }
    }
}
