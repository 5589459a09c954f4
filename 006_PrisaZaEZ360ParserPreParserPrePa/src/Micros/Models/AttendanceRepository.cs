/*
 * Builds Attendance objects and collects them in a list. AddAttendace pulls the record fields out
 * of the SpyMessage through DataProcessor, copies the checksum and time stamps from the Message,
 * copies the location, register and raw-data id from the SpyMessage, and then appends the result.
 */
using System.Collections.Generic;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models.Helpers;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
    internal class AttendanceRepository
    {
        #region Constructor

        public AttendanceRepository()
        {
            Attendances = new List<Attendance>();
            DataProcessor = new DataProcessor();
        }

        #endregion

        #region Access-Control

        public List<Attendance> Attendances { get; }
        private DataProcessor DataProcessor { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Each call appends a new entry with no duplicate check, so passing the same message twice
        /// yields two records. TransactionDate is not assigned here and stays default(DateTime).
        /// </summary>
        public void AddAttendace(SpyMessage message, Message m)
        {
            var attendance = new Attendance
            {
                ClockIn = DataProcessor.ClockIn(message),
                ClockOut = DataProcessor.CloutOut(message),
                JobPosition = DataProcessor.JobPosition(message),
                EmpSeq = DataProcessor.EmpSeq(message),
                TerminalId = DataProcessor.TerminalId(message),
                Checksum = m.Checksum,
                LocalTime = m.LocalTime,
                Location = message.Location,
                RawDataID = message.RawDataID,
                Register = message.Register,
                Utc = m.Utc,
                UtcTime = m.UtcTime
            };

            Attendances.Add(attendance);
        }

        #endregion
    }
}
