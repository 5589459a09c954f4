using System.Linq;
using System;
using System.Xml.Linq;
using System.Globalization;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
	/// <summary>
	/// Spy message model.
	/// </summary>
	internal class SpyMessage
    {
        /// <summary>
        /// Identifier of the raw data.
        /// </summary>
        public long RawDataID { get; set; }

		/// <summary>
		/// Current body of transaction xml model.
		/// </summary>
		public XElement Body { get; set; }

        /// <summary>
        /// Identifier of the check.
        /// </summary>
        public long CheckID { get; set; }

        /// <summary>
        /// UTC time.
        /// </summary>
        public DateTime UtcTime { get; set; }

        /// <summary>
        /// Local time.
        /// </summary>
        public DateTime LocalTime { get; set; }

        /// <summary>
        /// Type(name) of the transaction.
        /// </summary>
        public string TransactionType { get; set; }

		/// <summary>
		/// Indicates the date of last transaction found since start of current process operation.
		/// </summary>
		public DateTime LastActionDate { get; set; }

		/// <summary>
		/// Determines when check of this message can receive GND and extend waiting time messages.
		/// </summary>
		public bool GndEnabled { get; set; }

		
		/// <summary>
		/// Returns XML object of message.
		/// </summary>
		/// <returns>XML object of message.</returns>
		public XElement AsXml()
		{
			// Uses the same invariant format as the action classes, for example 2024/03/15
			// 13:05:09.120.
			XAttribute utcTimeAttribute = new XAttribute("UtcTime", UtcTime.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture));

			// Added only once, so repeated calls leave an existing UtcTime untouched.
			if (Body.Attributes().FirstOrDefault(x => x.Name == "UtcTime") == null)
				Body.Add(utcTimeAttribute);

			return Body;
		}
    }
}
