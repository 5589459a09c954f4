/*
 * One text line of a receipt, paired with the message it came from.
 */
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities
{
	class Line
	{
		public Line(string content, Message origin)
		{
			Content = content;
			Origin = origin;
		}

		public string Content { get; }
		public Message Origin { get; }
	}
}
