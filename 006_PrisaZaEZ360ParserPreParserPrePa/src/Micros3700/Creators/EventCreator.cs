/*
 * Builds a Micros3700Event from the text lines of one receipt by scanning them with regular
 * expressions. CreateEvent calls separate extractors for the check number, register name, date,
 * type, close and merchant-copy flags, and language. It then copies every line into the event and
 * computes its checksum. The language check depends on the type found first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Creators
{
	class EventCreator
	{
		public Micros3700Event CreateEvent(ProtoEvent protoObject)
		{
			var transactionId = GetTransactionId(protoObject.BodyLines);
			var registerName = GetRegisterName(protoObject.BodyLines);
			var date = GetDate(protoObject.BodyLines);
			var type = GetType(protoObject.BodyLines);
			var isCloseEvent = GetIsCloseEvent(protoObject.BodyLines);
			var isMerchantCopy = GetIsMerchantCopy(protoObject.BodyLines);
			var language = GetLanguage(protoObject.BodyLines, type);

			var microsEvent = new Micros3700Event(protoObject.StartMessage, transactionId, registerName, date ?? DateTime.Now, type, language) { IsCloseEvent = isCloseEvent, IsMerchantCopy = isMerchantCopy};
			// When a TRN line matched but neither format parsed, date is default(DateTime): the
			// event keeps that value instead of the current time, and IsRealDate is false.
			microsEvent.IsRealDate = (date.HasValue && date!=default(DateTime));
			(protoObject.BodyLines).ForEach(microsEvent.AddLine);
			microsEvent.CalculateChecksum();

			return microsEvent;
		}

		private static int GetTransactionId(IEnumerable<Line> lines)
		{
			foreach (Line line in lines)
			{
				// Only lines above the first dashed separator are searched; if no line matches,
				// the result is 0.
				if (IsHeaderBreak(line.Content)) break;

				// Group 1 is the number after CHK or RCH, e.g. "CHK 1234 X" gives 1234; any text
				// after it is only written to the console.
				Match match = Regex.Match(line.Content.Trim().ToUpperInvariant(), @"(?:CHK|RCH) ([0-9]+)[ ]*([\S\s]*)[ ]*");

				if (match.Success)
				{
					if(!string.IsNullOrEmpty(match.Groups[2].ToString()))
					{
						Console.WriteLine(match.Groups[2].ToString());
					}

					int.TryParse(match.Groups[1].ToString(), out int id);
					return id;
				}
			}
			return 0;
		}

		private static string GetRegisterName(IEnumerable<Line> lines)
		{
			foreach (Line line in lines)
			{
				if (IsHeaderBreak(line.Content)) break;
				// Lines are upper-cased first; e.g. "12 NAME  R1" yields "R1".
				Match match = Regex.Match(line.Content.Trim().ToUpperInvariant(), @"^([0-9]+) ([A-z,\-\? ]+)[ ]{1,}([0-z ]+)");

				if (match.Success)
				{
					return match.Groups[3].ToString();
				}
			}
			return "";
		}

		private static DateTime? GetDate(IEnumerable<Line> lines)
		{
			foreach (var line in lines)
			{
				Match match = Regex.Match(line.Content.Trim().ToUpperInvariant(), @"^TRN(?: |)([0-9/]+)[ ]*([0-z'\: ]+)$");
				if (match.Success)
				{
					var dateString = match.Groups[2].ToString();
					dateString = dateString.Replace("'", " ");
					// E.g. "JAN05'21  9:30PM" becomes "JAN05 21 09:30PM", which gives the padded
					// hour the first format needs.
					dateString = dateString.Replace("  ", " 0");

					// The second format, day before month with a 24-hour time, is tried only if
					// the first fails.
					var success = DateTime.TryParseExact(dateString, "MMMdd yy hh:mmtt", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime);
					if (success == false)
					{
						DateTime.TryParseExact(dateString, "ddMMM yy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
					}
					return dateTime;
				}
			}
			return null;
		}

		private static MessageType GetType(IEnumerable<Line> lines)
		{
			foreach (Line line in lines)
			{
				// Lines are checked in order and the first line matching any case decides the
				// type; a receipt with no such line is a transaction.
				switch (line.Content)
				{
					case string def when Regex
						.IsMatch(def.Trim().ToUpperInvariant(), @"^[ ]*[0-9]*[ ]*(IN|OUT|BREAK)[ ]+([0-z'\:./\- ]+)"):
						return MessageType.TIME_CLOCK;

					// These checks use the raw line, so unlike the time-clock test they are
					// case-sensitive.
					case string def when def.Contains("Till Assign"):
						return MessageType.CASH_OPERATION;

					case string def when def.Contains("Zakoncz Szuflade"):
						return MessageType.CASH_OPERATION;

					case string def when def.Contains("QuickStart Till"):
						return MessageType.CASH_OPERATION;

					case string def when def.Contains("Otwarcie Szu"):
						return MessageType.CASH_OPERATION;

					case string def when def.Contains("Close Till"):
						return MessageType.CASH_OPERATION;

					case string def when def.Contains("Block Check Transfer"):
						return MessageType.UNKNOWN;
				}
			}
			return MessageType.TRANSACTION;
		}

		private static bool GetIsCloseEvent(IEnumerable<Line> lines)
		{
			bool isCloseEvent = lines.Any(line => Regex.IsMatch(line.Content.Trim().ToUpperInvariant(), @"(?:PAYMENT|ZAPLACONO)[ ]+\$?([0-9.\-]+)")); //pl - zaplacono
			// A close event needs a payment line and no line starting with a total, so a receipt
			// with both PAYMENT 10.00 and TOTAL 10.00 is not one.
			bool isNotSplit = !lines.Any(line => Regex.IsMatch(line.Content.Trim().ToUpperInvariant(), @"^(?:TOTAL|DO ZAPLATY)[ ]+\$?([0-9.\-]+)"));
			return isCloseEvent && isNotSplit;
		}

		private static bool GetIsMerchantCopy(IEnumerable<Line> lines)
		{
			return lines.Any(line => Regex.IsMatch(line.Content.Trim().ToUpperInvariant(), @"^MERCHANT COPY$"));
		}

		private static string GetLanguage(IEnumerable<Line> lines, MessageType type)
		{
			switch (type)
			{
				case MessageType.TRANSACTION:
					// A transaction is Polish when any line starts with "RCH ", and English
					// otherwise.
					return (lines.Any(line => line.Content.Trim().ToUpperInvariant().StartsWith("RCH ")) == false) ? "EN" : "PL";
				case MessageType.TIME_CLOCK:
					// A time-clock event is Polish when any line holds a year-first date with -,
					// \, . or / separators.
					return (lines.Any(line => Regex.IsMatch(line.Content.Trim().ToUpperInvariant(), @"([12]\d{3}[-\\\.\/](0[1-9]|1[0-2])[-\\\.\/](0[1-9]|[12]\d|3[01]))")) == false) ? "EN" : "PL";
				default:
					Debug.WriteLine("Couldn't read file language");
					return "EN";
			}
		}

		private static bool IsHeaderBreak(string line) => line.Contains("--------------------------------");
	}
}
