/*
 * Holds a no-sale event's check identifier and date, and writes its raw XML under a SpyMessages
 * root, stamped with the UTC time.
 */
using System.Xml.Linq;
using System;
using System.Globalization;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
	/// <summary>
	/// No sale action.
	/// </summary>
	internal class NoSaleAction : AlohaAction
	{
		public long CheckID { get; set; }

		public DateTime TransactionDate { get; set; }

		public override string GenerateOutputRawData()
		{
			var outputXml = new XElement("SpyMessages");

			XAttribute utcTimeAttribute = new XAttribute("UtcTime", UtcTime.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
			// The attribute goes onto RawData itself, so the stored element keeps it after this
			// call.
			RawData.Add(utcTimeAttribute);
			outputXml.Add(RawData);

			return outputXml.ToString();
		}
	}
}
