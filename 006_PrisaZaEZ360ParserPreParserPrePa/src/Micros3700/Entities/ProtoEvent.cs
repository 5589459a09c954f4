/*
 * Collects the lines of one receipt as they arrive, starting from the message that opened it.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities
{
	class ProtoEvent
	{
		public ProtoEvent(Message origin)
		{
			StartMessage = origin;
			BodyLines = new List<Line>();
		}

		public IList<Line> BodyLines { get; }
		public MessageType Type { get; set; }
		public string Number { get; set; }
		public Message StartMessage { get; set; }

		public void AddLine(Line line)
		{
			BodyLines.Add(line);
		}

		public long[] GetMessageIds()
		{
			// Several lines can share one message, so duplicate IDs are removed.
			return BodyLines.Select(m => m.Origin.ID).Distinct().ToArray();
		}
	}
}
