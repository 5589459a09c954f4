using System;
using System.Xml.Serialization;

using PrisaZa.BriteFen.Objects.TimeClocks;

namespace PrisaZa.BriteFen.Objects.EmployeeEvents
{
	/// <summary>
	/// Object that represents data
	/// Derived from <see cref="DBParserObject"/>
	/// </summary>
	public class EmployeeEvent : DBParserObject
	{
		/// <summary>
		/// Event type. Type of event
		/// </summary>
		public EmployeeEventType Type { get; set; }

		/// <summary>
		/// Time clock record related to the event
		/// </summary>
		public TimeClock TimeClock { get; set; }

		/// <summary>
		/// Date of event
		/// </summary>
		public DateTime Date { get; set; }

		/// <summary>
		/// Date and time of event. The date and time of event 
		/// specified by operator (from video control center)
		/// </summary>
		public DateTime VideoDateTime { get; set; }

		/// <summary>
		/// Matching Key. This key used during import of employee event matching them with transaction
		/// </summary>
		public string MatchingKey { get; set; }

		/// <summary>
		/// Description of event. Mostly used when type is GeneralComment
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// RawDataId. ID of RawData record
		/// </summary>
		public long RawDataID { get; set; }

		#region Object Overrides

		/// <summary>
		/// Returns a <see cref="string" /> that represents the current <see cref="object" />.
		/// </summary>
		/// <returns>
		/// A <see cref="string" /> that represents the current <see cref="object" />.
		/// </returns>
		public override string ToString()
		{
			// Null-conditional access keeps ToString working when related records are not loaded.
			return string.Format("LocationID = {0} RegisterID = {1} EmployeeID = {2} Date = {3} TimeClockID [{4}]",
				 Location?.ID, Register?.ID, Employee?.ID, Date, TimeClock?.ID);
		}

		#endregion // Object Overrides
	}
}
