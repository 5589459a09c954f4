/*
 * A stored reading from a sensor at a location: an integer value with text descriptions, its
 * business day key and date, and its time as local DateTime, UTC DateTime and a separate Utc
 * number, plus the raw data ID.
 */
using System;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.BriteFen.Objects.Sensors
{
    public class SensorEvent : DBObject
    {
        public Location Location { get; set; }
        public Sensor Sensor { get; set; }
        public int Value { get; set; }
        public int BusinessDayKey { get; set; }
        public DateTime LocalTime { get; set; }
        public DateTime UtcTime { get; set; }
        public Int64 Utc { get; set; }
        public Int64 RawDataID { get; set; }
        public DateTime Date { get; set; }

        public string ValueDescription { get; set; }
        public string Description { get; set; }
    }
}
