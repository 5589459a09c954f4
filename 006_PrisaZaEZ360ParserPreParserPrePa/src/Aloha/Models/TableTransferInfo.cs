/*
 * Records a table transfer for a check. The constructor derives a yyyyMMdd business-day key by
 * shifting the received time by UTC minutes, and AsXml writes the check ID, both times and the key
 * into a TableTransfer element, formatting times with the invariant culture.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    internal class TableTransferInfo
    {
        public TableTransferInfo(long checkID, DateTime receivedOn, long utc)
        {
            CheckID = checkID;
            ReceivedOn = receivedOn;
            UTC = utc;
            // UTC is added as minutes, so 23:30 with UTC 60 rolls to 00:30 of the next day, and
            // the key becomes that next day's yyyyMMdd.
            var localTime = ReceivedOn.AddMinutes(UTC);
            BusinessDayKey = Convert.ToInt32(localTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            // UtcTime is the unshifted ReceivedOn, so both times in the XML carry the same value.
            UtcTime = ReceivedOn;
        }

        public int BusinessDayKey { get; private set; }
        public long CheckID { get; private set; }
        public DateTime ReceivedOn { get; private set; }
        public DateTime UtcTime { get; private set; }
        public long UTC { get; private set; }

        public XElement AsXml()
        {
            return new XElement("TableTransfer",
                                new XElement("CheckID", CheckID),
                                new XElement("ReceivedOn", ReceivedOn.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture)),
                                new XElement("BusinessDayKey", BusinessDayKey),
                                new XElement("UtcTime", UtcTime.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
        }
    }
}
