/*
 * Parsed clock-in and clock-out record carrying its type, description, raw text and checksum.
 * ClockOut is optional. The copy constructor builds a new record from an existing one, field by
 * field.
 */
namespace PrisaZa.BriteFen.Objects.TimeClocks
{
    using PrisaZa.BriteFen.Objects.Transactions;

    public class TimeClock : DBParserObject, IPreParserObject, IParserObject
    {
        #region Implement Properties

        public TimeClockType Type { get; set; }
        public bool HasClockIN_OUT { get; set; }
        public System.DateTime ClockIn { get; set; }
        public System.DateTime? ClockOut { get; set; }
        public string Description { get; set; }
        public ulong Checksum { get; set; }
        public string RawData { get; set; }
        public long RawDataID { get; set; }
        #endregion

        public TimeClock() : base()
        {

        }

        /// <summary>
        /// Copies references as they are, so Location, Register and Employee are shared with the
        /// source. RawDataID is not copied and starts at 0.
        /// </summary>
        public TimeClock(TimeClock timeClock)
        {
            Location = timeClock.Location;
            Register = timeClock.Register;
            Employee = timeClock.Employee;
            Type = timeClock.Type;
            HasClockIN_OUT = timeClock.HasClockIN_OUT;
            ClockIn = timeClock.ClockIn;
            ClockOut = timeClock.ClockOut;
            Description = timeClock.Description;
            NumberRaw = timeClock.NumberRaw;
            Checksum = timeClock.Checksum;
            RawData = timeClock.RawData;
            LocalTime = timeClock.LocalTime;
            BusinessDayKey = timeClock.BusinessDayKey;
            UtcTime = timeClock.UtcTime;
            Utc = timeClock.Utc;
        }
    }
}
