/*
 * Cash drop action that serializes itself by stamping its raw XML with a UtcTime attribute and
 * wrapping that element in a SpyMessages root.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    internal class CashDropAction : AlohaAction
    {
        public long CheckID { get; set; }
        public DateTime TransactionDate;

        public override string GenerateOutputRawData()
        {
            var spyMessagesElement = new XElement("SpyMessages");

            var utcTimeRawElement = new XAttribute("UtcTime", UtcTime.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            // The attribute is added to RawData itself, so the stored element keeps UtcTime after
            // this call.
            RawData.Add(utcTimeRawElement);
            spyMessagesElement.Add(RawData);

            return spyMessagesElement.ToString();
        }
    }
}
