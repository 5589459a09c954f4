/*
 * Holds one clock-in/clock-out record read from a message, along with the message metadata that
 * AttendanceRepository copies in, and renders the record as an Attendance XML element. Only the
 * five record fields are serialized; IsProcessed and the metadata properties stay on the object.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
	public class Attendance
	{
		#region Properties

		public string ClockIn { get; set; }
		public string ClockOut { get; set; }
		public string EmpSeq { get; set; }
		public string JobPosition { get; set; }
		public string TerminalId { get; set; }
		public bool IsProcessed { get; set; }

		#endregion

		//Message By Default
		#region Default Properties

		public long Utc { get; set; }
		public DateTime UtcTime { get; set; }
		public DateTime LocalTime { get; set; }
		public ulong Checksum { get; set; }
		public Location Location { get; set; }
		public Register Register { get; set; }
		public DateTime TransactionDate { get; set; }
		public long RawDataID { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Emits ClockIn, ClockOut, EmpSeq, TerminalId and JobPosition in that order. The
		/// TerminalId element is read from Register.Number rather than from the TerminalId
		/// property, so Register must be set or this throws NullReferenceException.
		/// </summary>
		public XElement ConvertIntoXml()
		{
			var transaction = new XElement("Attendance");
			var children = new List<XElement>
		    {
		        new XElement("ClockIn", ClockIn),
                new XElement("ClockOut", ClockOut),
                new XElement("EmpSeq", EmpSeq),
		        new XElement("TerminalId", Register.Number),
		        new XElement("JobPosition", JobPosition)
		    };
			transaction.Add(children);
			return transaction;
		}

		#endregion
	}
}
