/*
 * Maps a message body to a message type by searching it for fixed upper-case markers.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Helpers
{
	static class MessageTypeSelector
	{
		static readonly IDictionary<string, MessageType> _messageTypes = new Dictionary<string, MessageType>()
		{
			{"-BEGIN-", MessageType.TRANSACTION},
			{"-END-", MessageType.DATA},
			{"PUNCH IN", MessageType.TIME_CLOCK},
			{"PUNCH OUT", MessageType.TIME_CLOCK}
		};

		public static MessageType GetMessageType(string value)
		{
			// The body is upper-cased first, so matching ignores case; a body with no marker gets
			// the default MessageType value.
			return _messageTypes.FirstOrDefault(x => value.ToUpperInvariant().Contains(x.Key)).Value;
		}
	}
}
