/*
 * Holds one no-sale record as strings, plus the message metadata that NoSaleRepository copies in,
 * and renders it as a NoSale XML element. TransactionPreParser maps it to a Transaction whose type
 * depends on the Type string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
	public class NoSale
	{
		#region Properties

		public string Type { get; set; }
		public string EmployeeName { get; set; }
		public string EmployeeNumber { get; set; }
		public string StartDate { get; set; }
		public string EndDate { get; set; }
		public string TerminalName { get; set; }
		public string TerminalId { get; set; }
		public string Number { get; set; }
		public string IsReopened { get; set; }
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
		/// Writes nine elements in a fixed order, with IsReopened written under the name Reopened.
		/// None of the metadata properties is included, and null string properties produce empty
		/// elements.
		/// </summary>
		public XElement ConvertIntoXml()
		{
			var transaction = new XElement("NoSale");
			var children = new List<XElement>
			{
				new XElement("Number", Number),
				new XElement("Type", Type),
				new XElement("EmployeeName", EmployeeName),
				new XElement("EmployeeNumber", EmployeeNumber),
				new XElement("TerminalName", TerminalName),
				new XElement("TerminalId", TerminalId),
				new XElement("StartDate", StartDate),
				new XElement("EndDate", EndDate),
				new XElement("Reopened", IsReopened)
			};
			transaction.Add(children);

			return transaction;
		}

		#endregion
	}
}
