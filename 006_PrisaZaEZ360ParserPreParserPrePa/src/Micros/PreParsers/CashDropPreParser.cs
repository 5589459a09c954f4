/*
 * Maps the cash-drop model to a CashOperation by copying the metadata across. CreatedOn takes
 * UtcTime, both TransactionDate and VideoDateTime take the cash drop's TransactionDate, and
 * RawData holds the cash drop's XML as text. The using alias pins CashDrop to the model type from
 * this parser's namespace.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using CashDrop = PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models.CashDrop;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.PreParsers
{
	internal class CashDropPreParser
	{
		public CashOperation PreParseCashDrop(CashDrop cashDrop)
		{
			var cashOperation = new CashOperation
			{
				CreatedOn = cashDrop.UtcTime,
				Register = cashDrop.Register,
				TransactionDate = cashDrop.TransactionDate,
				VideoDateTime = cashDrop.TransactionDate,
				Utc = cashDrop.Utc,
				UtcTime = cashDrop.UtcTime,
				LocalTime = cashDrop.LocalTime,
				Checksum = cashDrop.Checksum,
				Location = cashDrop.Location,
				RawData = cashDrop.ConvertIntoXml().ToString(),
				RawDataID = cashDrop.RawDataID
			};

			return cashOperation;
		}
	}
}
