/*
 * Turns a message's regex matches into a RadiantEvent. Group 2 of the first four matches gives the
 * event id, description, date and register, in that order. A fifth match, when present, supplies
 * the transaction number. Without it, GenerateId derives one from the type and date.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums;
using System;
using PrisaZa.BriteFen.Objects.Messages;
using System.Text.RegularExpressions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators
{
	class RadiantEventCreator : IRadiantEventCreator
	{
		public RadiantEvent Create(Message message, MatchCollection matchCollection)
		{
			int eventId = matchCollection[0].Groups[2].Value.Trim().GetParameter<int>();
			string description = matchCollection[1].Groups[2].Value.Trim().GetParameter<string>();
			DateTime date = matchCollection[2].Groups[2].Value.Trim().GetDateTime();
			int register = matchCollection[3].Groups[2].Value.Trim().GetParameter<int>();

			// The numeric id is converted to text and parsed into the EventType enum.
			var eventType = eventId.ToString().ParseToEnum<EventType>();

			// Fewer than five matches takes the generated path. For most types that yields 0, so
			// every such event on register 3 gets the key "0-3".
			long id = matchCollection.Count >= 5 ? matchCollection[4].Groups[2].Value.Trim().GetParameter<long>() : GenerateId(eventType, date);

			return new RadiantEvent()
			{
				Key = $"{id}-{register}",
				Number = id,
				EventId = eventId,
				Register = register,
				Description = description,
				Date = date,
				Message = message,
				EventType = eventType,
			};
		}
		/// <summary>
		/// Register-level events get a number built from the date digits. For example, 3 Jul
		/// 14:05:09 gives "0703140509" (HH is the 24-hour field), which parses to 703140509. Every
		/// other type gets 0.
		/// </summary>
		private static long GenerateId(EventType eventType, DateTime date)
		{
			switch (eventType)
			{
				case EventType.Loan:
				case EventType.PickUp:
				case EventType.CashBack:
				case EventType.GiftCardCashOut:
				case EventType.CashDrawerOpened:
				case EventType.CashDrawerClosed:
				case EventType.SvcBalanceInquiry:
					return $"{date:MMddHHmmss}".GetParameter<long>();
				default:
					return 0;
			}
		}
	}
}
