/*
 * Creates a pre-parser result object of the requested type and fills its number, location and
 * times from an event packet. The times come from the first event's message, so RadiantEvents must
 * not be empty, or First throws InvalidOperationException.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators.Interfaces;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators
{
	class ParserObjectCreator : IParserObjectCreator
	{
		public T CreateObject<T>(RadiantEventPacket radiantEventPacket) where T : IPreParserObject, new()
		{
			Message message = radiantEventPacket.RadiantEvents.First().Message;

			return new T()
			{
				NumberRaw = radiantEventPacket.Number.ToString(),
				Utc = message.Utc,
				UtcTime = message.UtcTime,
				LocalTime = message.LocalTime,
				Location = radiantEventPacket.Location
			};
		}
	}
}
