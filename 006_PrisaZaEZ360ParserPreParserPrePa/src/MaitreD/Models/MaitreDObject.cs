/*
 * Carries a completed message group with its type and location, renders it as a POSOutput XML
 * element with each message body in order, and lists the group's message IDs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Models
{
	class MaitreDObject
	{
		public MessageType MessageType { get; set; }
		public string Body { get; set; }
		public Message Message { get; set; }
		public Location Location { get; set; }

		public IList<Message> Messages { get; set; }

		public XElement GetXelement()
		{
			var xelement =
				new XElement("POSOutput",
											new XAttribute("vendor", ParserType.MAITRED.ToString()),
											new XAttribute("type", MessageType.ToString()));

			// The register is the fourth dot-separated part of the first message's Source, e.g.
			// "a.b.c.R1" gives "R1"; a Source with fewer parts throws.
			XElement rawData = new XElement("RawData", new XAttribute("register", Messages.First().Source.Split('.')[3]));
			foreach (Message message in Messages)
			{
				rawData.Add(new XElement("Element", message.Body));
			}

			xelement.Add(rawData);

			return xelement;
		}

		internal long[] GetMessageIDs()
		{
			return Messages.Select(x => x.ID).ToArray();
		}
	}
}
