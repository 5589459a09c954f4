/*
 * Carries a time-clock event's number and writes its raw XML under a SpyMessages root.
 */
using System.Globalization;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
	/// <summary>
	/// Time clock action.
	/// </summary>
	internal class TimeClockAction : AlohaAction
	{
        public string Number { get; set; }

        public override string GenerateOutputRawData()
		{
			var outputXml = new XElement("SpyMessages");

			// The format gives millisecond precision, and the invariant culture keeps the slashes
			// and colons the same on any machine.
			XAttribute utcTimeAttribute = new XAttribute("UtcTime", UtcTime.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
			RawData.Add(utcTimeAttribute);
			outputXml.Add(RawData);

			return outputXml.ToString();
		}
	}
}
