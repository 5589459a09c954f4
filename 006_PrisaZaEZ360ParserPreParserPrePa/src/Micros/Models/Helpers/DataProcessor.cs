using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models.Helpers
{
	/// <summary>
	/// Reads the field values of one message (root/row/ITEM or root/row/ATTENDANCE). Check,
	/// no-sale and cash drop fields come from the last row's record, as the pre-parser reads
	/// type, terminal_name and uws_seq; Items takes one item per ITEM record. A missing level or
	/// field yields an empty string, not an exception.
	/// </summary>
	public class DataProcessor
	{
		public string Amount(SpyMessage message) => Field(message, "pymnt_ttl");
		public string BohDate(SpyMessage message) => Field(message, "boh_date");
		public string Cancelled(SpyMessage message) => Field(message, "chk_cancelled");
		public string CheckCloseDate(SpyMessage message) => Field(message, "chk_clsd_date_time");
		public string CheckOpenDate(SpyMessage message) => Field(message, "chk_open_date_time");
		public string ClockIn(SpyMessage message) => Field(message, "clk_in_date_tm");
		public string CloutOut(SpyMessage message) => Field(message, "clk_out_date_tm");
		public string CtrlDate(SpyMessage message) => Field(message, "ctrl_date");
		public string EmpSeq(SpyMessage message) => Field(message, "emp_seq");
		public string EmployeeName(SpyMessage message) => Field(message, "emp_name");
		public string EmployeeNumber(SpyMessage message) => Field(message, "emp_num");
		public string EndDate(SpyMessage message) => Field(message, "end_date_time");
		public string EndDateTM(SpyMessage message) => Field(message, "end_date_tm");
		public string JobPosition(SpyMessage message) => Field(message, "job_name");
		public string Reopened(SpyMessage message) => Field(message, "chk_reopened");
		public string StartDate(SpyMessage message) => Field(message, "start_date_time");
		public string StartDateTM(SpyMessage message) => Field(message, "start_date_tm");
		public string SubTotal(SpyMessage message) => Field(message, "sub_ttl");
		public string Tax(SpyMessage message) => Field(message, "tax_ttl");
		public string TerminalName(SpyMessage message) => Field(message, "terminal_name");
		public string Tip(SpyMessage message) => Field(message, "tip_ttl");
		public string Total(SpyMessage message) => Field(message, "chk_ttl");
		public string Type(SpyMessage message) => Field(message, "type");

		/// <summary>
		/// The register number: uws_seq, or for time clocks the row's term_id attribute.
		/// </summary>
		public string TerminalId(SpyMessage message)
		{
			var terminalId = Field(message, "uws_seq");
			if (string.IsNullOrEmpty(terminalId))
			{
				terminalId = ((XElement)message?.Body?.LastNode)?.Attribute("term_id")?.Value ?? string.Empty;
			}

			return terminalId;
		}

		/// <summary>
		/// One item per row whose record is an ITEM, in row order.
		/// </summary>
		public List<Item> Items(SpyMessage message)
		{
			var items = new List<Item>();
			var records = message?.Body?.Elements().Select(row => row.LastNode as XElement)
				.Where(record => record != null && string.Equals(record.Name.LocalName, "ITEM", System.StringComparison.OrdinalIgnoreCase))
				?? Enumerable.Empty<XElement>();

			foreach (var record in records)
			{
				items.Add(new Item
				{
					Seq = Value(record, "dtl_seq"),
					Type = Value(record, "dtl_type"),
					VoidFlag = Value(record, "void_flag"),
					ErrorCorrect = Value(record, "error_correct"),
					RecordType = Value(record, "record_type"),
					Count = Value(record, "count"),
					IsPayment = Value(record, "is_payment"),
					IsDiscount = Value(record, "is_discount"),
					Name = Value(record, "name"),
					Price = Value(record, "price"),
					SubCategory = Value(record, "sub_category"),
					Category = Value(record, "category")
				});
			}

			return items;
		}

		private static string Field(SpyMessage message, string name)
		{
			return Value((XElement)((XElement)message?.Body?.LastNode)?.LastNode, name);
		}

		private static string Value(XElement record, string name)
		{
			return record?.Elements().FirstOrDefault(x => x.Name == name)?.Value ?? string.Empty;
		}
	}
}
