/*
 * Wraps a grouped employee or device XML block in a Data object that takes its times and ID from
 * the message and keeps the block's text, trimmed, as RawData.
 */
using System;
using System.Xml.Linq;

using PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Utils;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Locations;
using _Data = PrisaZa.BriteFen.Objects.Data.Data;


namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.SubParsers {
	internal class DataPreParser : IBasicPreParser {
		private IXmlHelper xmlHelper;
		public DataPreParser(IXmlHelper helper)
		{
			xmlHelper = helper;
		}
		public IParserObject Parse(Message message, XElement xElement, Location location)
		{
			var data = new _Data
			{
				UtcTime = message.UtcTime,
				Utc = message.Utc,
				LocalTime = message.LocalTime,
				Location = location,
				RawDataID = message.ID,
				RawData = xElement.ToString().Trim()
			};
			// ID is set to the message ID, so it equals RawDataID.
			data.ID = message.ID;

			return data;
		}
	}
}
