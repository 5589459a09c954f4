/*
 * Builds a typed object from a group's first message, copying its times and the group location.
 */
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD.Models;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD
{
	class ObjectGenerator
	{
		public T GenerateObject<T>(MaitreDObject maitreDObject) where T : IPreParserObject, new()
		{
			var basicMessage = maitreDObject.Messages.First();
			// NumberRaw is that message's UTC time down to hundredths of a second, written as
			// two-digit fields.
			T preParserObject = new T
			{
				NumberRaw = basicMessage.UtcTime.ToString("yyMMddHHmmssff"),
				Utc = basicMessage.Utc,
				UtcTime = basicMessage.UtcTime,
				LocalTime = basicMessage.LocalTime,
				Location = maitreDObject.Location
			};

			return preParserObject;
		}
	}
}
