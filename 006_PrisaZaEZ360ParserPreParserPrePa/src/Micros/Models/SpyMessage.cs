/*
 * Carries one message body together with its type, register, location, check id and raw-data id.
 * AsXml returns the Body element itself, so changes made through the returned element affect Body.
 */
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
	public class SpyMessage
	{
		public MessageType MessageType { get; set; }
		public Register Register { get; set; }
		public Location Location { get; set; }
		public XElement Body { get; set; }
		public long CheckID { get; set; }
		public long RawDataID { get; set; }
		public XElement AsXml()
		{
			return Body;
		}
	}
}
