/*
 * Wraps a grouped punch or attendance XML block in a TimeClock. Its times, RawDataID and ID all
 * come from the message, and the block's untrimmed text becomes RawData.
 */
using System.Xml.Linq;

using PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Utils;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.SubParsers {
	internal class TimeClockPreParser : IBasicPreParser {
		private IXmlHelper xmlHelper;
		public TimeClockPreParser(IXmlHelper helper)
		{
			xmlHelper = helper;
		}

		public IParserObject Parse(Message message, XElement xElement, Location location)
		{
			var timeClock = new TimeClock
			{
				UtcTime = message.UtcTime,
				Utc = message.Utc,
				LocalTime = message.LocalTime,
				Location = location,
				RawDataID = message.ID,
				RawData = xElement.ToString()
			};
			// Nothing is read from the XML content itself; only message-level values and the raw
			// text are stored.
			timeClock.ID = message.ID;

			return timeClock;
		}
	}
}
