/*
 * Holds one sales check with its header fields as strings, its line items, and the message
 * metadata that CheckRepository copies in. ConvertIntoXml renders the whole check as a Transaction
 * element, and TransactionPreParser stores that text as the raw data of a Transaction.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
	public class Check
	{
		#region Properties

		public string CheckOpenDate { get; set; }
		public string CheckCloseDate { get; set; }
		public string Cancelled { get; set; }
		public string Reopened { get; set; }
		public string SubTotal { get; set; }
		public string Tax { get; set; }
		public string Total { get; set; }
		public string EmployeeName { get; set; }
		public string EmployeeNumber { get; set; }
		public string TerminalName { get; set; }
		public string TerminalId { get; set; }
		public string Number { get; set; }
		public string Type { get; set; }
		/// <summary>
		/// Must be non-null before ConvertIntoXml runs, because that method enumerates the list
		/// without a null check; an empty list is allowed.
		/// </summary>
		public List<Item> Items { get; set; }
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
		public string Tip { get; set; }
		public string BohDate { get; set; }
		public string CtrlDate { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// The output order is thirteen header elements, then an Items element holding each Item's
		/// XML in list order, then Tip, BohDate and CtrlDate. An empty Items list still produces an
		/// empty Items element, and null string properties produce empty elements.
		/// </summary>
		public XElement ConvertIntoXml()
		{
			var transaction = new XElement("Transaction");
			var children = new List<XElement>
			{
				new XElement("Number", Number),
				new XElement("Type", Type),
				new XElement("CheckOpenDate", CheckOpenDate),
				new XElement("CheckCloseDate", CheckCloseDate),
				new XElement("Reopened", Reopened),
				new XElement("Cancelled", Cancelled),
				new XElement("TerminalName", TerminalName),
				new XElement("TerminalId", TerminalId),
				new XElement("EmployeeName", EmployeeName),
				new XElement("EmployeeNumber", EmployeeNumber),
				new XElement("SubTotal", SubTotal),
				new XElement("Tax", Tax),
				new XElement("Total", Total)
			};
			transaction.Add(children);

			var items = new XElement("Items");
			foreach (var item in Items)
			{
				items.Add(item.ConvertIntoXml());
			}
			transaction.Add(items);

			transaction.Add(new XElement("Tip", Tip));
			transaction.Add(new XElement("BohDate", BohDate));
			transaction.Add(new XElement("CtrlDate", CtrlDate));

			return transaction;
		}

		#endregion
	}
}
