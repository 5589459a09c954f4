/*
 * Holds one cash-drop record, with its fields kept as the strings that were extracted, plus the
 * message metadata that CashDropRepository copies in. ConvertIntoXml renders the record as a
 * CashDrop XML element, and CashDropPreParser stores that XML as the raw data of a CashOperation.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
	public class CashDrop
	{
		#region Properties

		public string Number { get; set; }
		public string Type { get; set; }
		public string IsReopened { get; set; }
		public string TerminalName { get; set; }
		public string TerminalId { get; set; }
		public string EmployeeName { get; set; }
		public string EmployeeNumber { get; set; }
		public string StartDate { get; set; }
		public string EndDate { get; set; }
		public string Amount { get; set; }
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
		public string BohDate { get; set; }
		public string CtrlDate { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Writes twelve child elements in a fixed order. IsReopened is written under the name
		/// Reopened, and BohDate and CtrlDate are the only metadata properties included. A null
		/// string property yields an empty element rather than an error, because XElement ignores
		/// null content.
		/// </summary>
		public XElement ConvertIntoXml()
		{
			var transaction = new XElement("CashDrop");
			var children = new List<XElement>
			{
				new XElement("Number", Number),
				new XElement("Type", Type),
				new XElement("Amount", Amount),
				new XElement("EmployeeName", EmployeeName),
				new XElement("EmployeeNumber", EmployeeNumber),
				new XElement("TerminalName", TerminalName),
				new XElement("TerminalId", TerminalId),
				new XElement("StartDate", StartDate),
				new XElement("EndDate", EndDate),
				new XElement("Reopened", IsReopened),
				new XElement("BohDate", BohDate),
				new XElement("CtrlDate", CtrlDate)
			};
			transaction.Add(children);

			return transaction;
		}

		#endregion
	}
}
