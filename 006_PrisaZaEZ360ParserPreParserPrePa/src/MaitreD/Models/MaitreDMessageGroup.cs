/*
 * Collects messages for one source key and type; Full marks the group complete and ready to become
 * an object.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Models
{
	class MaitreDMessageGroup
	{
		public MaitreDMessageGroup()
		{
			Messages = new List<Message>();
		}

		public MessageType MessageType { get; set; }
		public string Key { get; set; }
		public bool Full { get; set; }


		public IList<Message> Messages { get; set; }
	}
}
