/*
 * Classifies and validates groups of receipt text messages by looking for keywords in their
 * bodies. The main keywords are a date marker ("/" together with "AM" or "PM"), "TOTAL", "CHANGE",
 * "CLOCK-IN"/"CLOCK-OUT" and "BALANCE DUE". Every method is static and keeps no state, and
 * SpecifyParseType combines these tests in a fixed order of precedence to pick a DataType. Two
 * methods change the lists they are given: CheckIfTimeCLock removes the messages it extracts from
 * dataSet, and CheckIfTransactionIsComplete moves one of two date-delimited transactions from
 * messages into falseDataSet. Matching is by substring, so a keyword inside a longer word also
 * counts.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Enums;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Helpers
{
	public static class DataValidator
	{
		/// <summary>
		/// Collects the IDs of both lists, skipping messages whose ID is -1, and merges them. Union
		/// drops duplicates and keeps first-seen order with dataSet first, so [5,-1,7] and [7,9]
		/// give [5,7,9].
		/// </summary>
		public static long[] GetRawDataIds(List<Message> dataSet, List<Message> ignoredMessages)
		{
			var ids1 = dataSet
								.Where(m => m.ID != -1)
								.Select(m => m.ID)
								.ToArray();

			var ids2 = ignoredMessages
								.Where(m => m.ID != -1)
								.Select(m => m.ID)
								.ToArray();

			return ids1.Union(ids2).ToArray();
		}

		/// <summary>
		/// Valid only when some message looks like a date and some message contains "TOTAL" but
		/// neither "SUB" nor "DISCOUNT", so a "SUBTOTAL" or "DISCOUNT TOTAL" line alone does not
		/// count. Both tests may match the same message, and an empty list gives false.
		/// </summary>
		public static bool ValidateData(List<Message> messages)
		{
			var isValid = false;

			Message ampm = messages.Find(x => (x.Body.ToUpperInvariant().Contains("AM") || x.Body.ToUpperInvariant().Contains("PM")) && x.Body.ToUpperInvariant().Contains("/"));
			Message total = messages.Find(x => x.Body.ToUpperInvariant().Contains("TOTAL") && !x.Body.ToUpperInvariant().Contains("SUB") && !x.Body.ToUpperInvariant().Contains("DISCOUNT"));
			if (ampm != null && total != null)
			{
				isValid = true;
			}

			return isValid;
		}

		/// <summary>
		/// Uses the same date test as ValidateData and is true as soon as any message matches.
		/// </summary>
		public static bool CheckIfHasDate(List<Message> messages)
		{
			if (messages.Any(x => (x.Body.ToUpperInvariant().Contains("AM") || x.Body.ToUpperInvariant().Contains("PM")) && x.Body.ToUpperInvariant().Contains("/")))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Goes through CheckIfContains, so a null or empty Body yields false instead of being
		/// dereferenced.
		/// </summary>
		public static bool IsDate(Message message)
		{
			if (CheckIfContains(message.Body, "/"))
			{
				if (CheckIfContains(message.Body, "AM") || CheckIfContains(message.Body, "PM"))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Both parts are required: some message in the set mentions "FINAL PICKUP", and this
		/// particular message contains "DISCOUNT TOTAL".
		/// </summary>
		public static bool CheckIfReport(List<Message> dataSet, Message message)
		{
			var isReport = false;
			if (dataSet.Any(m => CheckIfContains(m.Body, "FINAL PICKUP")) && CheckIfContains(message.Body, "DISCOUNT TOTAL"))
			{
				isReport = true;
			}
			return isReport;
		}
		/// <summary>
		/// Either "PAID OUT" or "SAFE DROP" anywhere in the set qualifies, but the given message
		/// itself must still contain "DISCOUNT TOTAL".
		/// </summary>
		public static bool CheckIfCashDrop(List<Message> dataSet, Message message)
		{
			var isCashDrop = false;
			if (dataSet.Any(m => CheckIfContains(m.Body, "PAID OUT")) || dataSet.Any(m => CheckIfContains(m.Body, "SAFE DROP")))
			{
				if (CheckIfContains(message.Body, "DISCOUNT TOTAL"))
				{
					isCashDrop = true;
				}
			}
			return isCashDrop;
		}
		/// <summary>
		/// Exactly one of the two markers must be present, judged by its first occurrence. A set
		/// with both or neither returns false, and timeClock stays empty.
		/// </summary>
		public static bool CheckIfTimeCLock(List<Message> dataSet, out List<Message> timeClock)
		{
			timeClock = new List<Message>();
			bool isTimeClock = false;
			var clockInIndex = dataSet.FindIndex(x => x.Body.ToUpperInvariant().Contains("CLOCK-IN"));
			var clockOutIndex = dataSet.FindIndex(x => x.Body.ToUpperInvariant().Contains("CLOCK-OUT"));
			if (clockInIndex != -1 && clockOutIndex == -1)
			{
				// ElementAtOrDefault returns null for an index outside the list, including -1, so
				// a marker at index 0 fails this test and falls through to the branch below.
				if (dataSet.ElementAtOrDefault(clockInIndex + 2) != null && dataSet.ElementAtOrDefault(clockInIndex - 1) != null)
				{
					if ((dataSet.ElementAtOrDefault(clockInIndex + 2).Body.Contains("PM") || dataSet.ElementAtOrDefault(clockInIndex + 2).Body.Contains("AM"))
							&& dataSet.ElementAtOrDefault(clockInIndex + 2).Body.Contains("/"))
					{
						timeClock.Add(dataSet.ElementAtOrDefault(clockInIndex - 1));
						timeClock.Add(dataSet.ElementAtOrDefault(clockInIndex));
						timeClock.Add(dataSet.ElementAtOrDefault(clockInIndex + 1));
						timeClock.Add(dataSet.ElementAtOrDefault(clockInIndex + 2));
						isTimeClock = true;
					}
				}
				else if (clockInIndex == 0 && dataSet.Count >= 4)
				{
					timeClock.Add(dataSet.ElementAtOrDefault(clockInIndex));
					timeClock.Add(dataSet.ElementAtOrDefault(clockInIndex + 1));
					timeClock.Add(dataSet.ElementAtOrDefault(clockInIndex + 2));
					timeClock.Add(dataSet.ElementAtOrDefault(clockInIndex + 3));
					isTimeClock = true;
				}
			}
			else if (clockInIndex == -1 && clockOutIndex != -1)
			{
				// The clock-out layout needs a line before the marker, a date two lines after it
				// and an "HOURS" line three after it. For example, a marker at index 1 in a
				// six-message set takes indices 0 through 4.
				if (dataSet.ElementAtOrDefault(clockOutIndex + 2) != null && dataSet.ElementAtOrDefault(clockOutIndex + 3) != null && dataSet.ElementAtOrDefault(clockOutIndex - 1) != null)
				{
					if ((dataSet.ElementAtOrDefault(clockOutIndex + 2).Body.Contains("PM") || dataSet.ElementAtOrDefault(clockOutIndex + 2).Body.Contains("AM")) &&
						dataSet.ElementAtOrDefault(clockOutIndex + 2).Body.Contains("/")
						&& dataSet.ElementAtOrDefault(clockOutIndex + 3).Body.ToUpperInvariant().Contains("HOURS"))
					{
						timeClock.Add(dataSet.ElementAtOrDefault(clockOutIndex - 1));
						timeClock.Add(dataSet.ElementAtOrDefault(clockOutIndex));
						timeClock.Add(dataSet.ElementAtOrDefault(clockOutIndex + 1));
						timeClock.Add(dataSet.ElementAtOrDefault(clockOutIndex + 2));
						timeClock.Add(dataSet.ElementAtOrDefault(clockOutIndex + 3));
						isTimeClock = true;
					}
				}
				else if (dataSet.Count >= 4)
				{
					var hoursIndex = dataSet.FindIndex(x => x.Body.ToUpperInvariant().Contains("HOURS WORKED"));
					if (dataSet.ElementAtOrDefault(hoursIndex - 3) != null && !string.IsNullOrEmpty(dataSet.ElementAtOrDefault(hoursIndex - 3).Body))
					{
						timeClock.Add(dataSet.ElementAtOrDefault(hoursIndex - 3));
						timeClock.Add(dataSet.ElementAtOrDefault(hoursIndex - 2));
						timeClock.Add(dataSet.ElementAtOrDefault(hoursIndex - 1));
						timeClock.Add(dataSet.ElementAtOrDefault(hoursIndex));
						isTimeClock = true;
					}
				}
			}

			// Removes the extracted messages from the caller's dataSet, so later classification no
			// longer sees them.
			timeClock.ForEach(m => dataSet.Remove(m));
			return isTimeClock;
		}

		/// <summary>
		/// The first date line must come before the first "CHANGE" line, at least one message must
		/// follow "CHANGE", and "SALESPERSON" must not appear anywhere. With the date at 2 and
		/// CHANGE at 6, a set of 8 messages passes while a set of 7 fails.
		/// </summary>
		public static bool CheckIfTransaction(List<Message> dataSet)
		{
			var isTransaction = false;

			var index = dataSet.FindIndex(x => (x.Body.ToUpperInvariant().Contains("AM") || x.Body.ToUpperInvariant().Contains("PM")) && x.Body.ToUpperInvariant().Contains("/"));
			var changeIndex = dataSet.FindIndex(m => CheckIfContains(m.Body, "CHANGE"));
			if (!dataSet.Any(m => CheckIfContains(m.Body, "SALESPERSON")) && index != -1 && changeIndex != -1 && changeIndex > index && dataSet.Count > changeIndex + 1)
			{
				isTransaction = true;
			}

			return isTransaction;
		}

		/// <summary>
		/// A case-insensitive substring test that returns false, without throwing, when either
		/// string is null or empty.
		/// </summary>
		public static bool CheckIfContains(string sourceText, string textToFind)
		{
			var contains = false;
			if (!string.IsNullOrEmpty(sourceText) && !string.IsNullOrEmpty(textToFind))
			{
				if (sourceText.ToUpperInvariant().Contains(textToFind.ToUpperInvariant()))
				{
					contains = true;
				}
			}

			return contains;
		}

		/// <summary>
		/// The bound check guarantees a message exists after the first "CHANGE"; the set is an
		/// action when that next message contains "****".
		/// </summary>
		public static bool CheckIfAction(List<Message> messages)
		{
			var isAction = false;
			var changeIndex = messages.FindIndex(x => x.Body.ToUpperInvariant().Contains("CHANGE"));

			if (changeIndex != -1 && messages.Count() > changeIndex + 1)
			{
				if (messages.ElementAtOrDefault(changeIndex + 1).Body.Contains("****"))
				{
					isAction = true;
				}
			}

			return isAction;
		}

		/// <summary>
		/// When there are two or more date lines that pass CheckIfStartsFromLetter, the messages
		/// are split at the first and last date. The first transaction runs from the first date up
		/// to the last date, and the second runs from the last date to the end. Messages before the
		/// first date belong to neither. If the first part has a "TAX:" line the second part is
		/// moved to falseDataSet, otherwise the first part is. With three dates, the middle one
		/// stays inside the first part.
		/// </summary>
		public static void CheckIfTransactionIsComplete(List<Message> falseDataSet, List<Message> messages)
		{
			var taxCount = messages.Count(x => x.Body.ToUpperInvariant().Contains("TAX:"));
			var dates = messages.FindAll(x =>(x.Body.ToUpperInvariant().Contains("AM") || x.Body.ToUpperInvariant().Contains("PM")) && x.Body.ToUpperInvariant().Contains("/"));
			
			if (dates.Count() > 1)
			{
				if (CheckIfStartsFromLetter(dates))
				{
					var firstDateIndex = messages.FindIndex(x => (x.Body.ToUpperInvariant().Contains("AM") || x.Body.ToUpperInvariant().Contains("PM")) && x.Body.ToUpperInvariant().Contains("/"));
					var secondDateIndex = messages.FindLastIndex(x => (x.Body.ToUpperInvariant().Contains("AM") || x.Body.ToUpperInvariant().Contains("PM")) && x.Body.ToUpperInvariant().Contains("/"));
					var firstTransaction = messages.Where(x => (messages.IndexOf(x) >= firstDateIndex && messages.IndexOf(x) < secondDateIndex)).ToList();
					var secondTransaction = messages.Where(x => (messages.IndexOf(x) >= secondDateIndex)).ToList();
					if (firstTransaction.Find(x => x.Body.ToUpperInvariant().Contains("TAX:")) != null)
					{
						// Iterating the separate sub-list instead of messages lets Remove run
						// inside the loop without invalidating the enumerator.
						foreach (var message in secondTransaction)
						{
							falseDataSet.Add(message);
							messages.Remove(message);
						}
					}
					else
					{
						foreach (var message in firstTransaction)
						{
							falseDataSet.Add(message);
							messages.Remove(message);
						}
					}
				}
			}
		}

		/// <summary>
		/// Fails if any body has a letter among its first three characters: "12/05 10:30 AM" passes
		/// but "Mon 12/05" fails. The characters are indexed directly, so every body needs at least
		/// three characters.
		/// </summary>
		public static bool CheckIfStartsFromLetter(List<Message> messages)
		{
			var isValid = true;

			foreach (var message in messages)
			{
				if (char.IsLetter(message.Body[0]) || char.IsLetter(message.Body[1]) || char.IsLetter(message.Body[2]))
				{
					isValid = false;
				}
			}
			return isValid;
		}

		public static DataType SpecifyParseType(List<Message> messages)
		{
			if (CheckIfHasDate(messages))
			{
				// A sale needs a date plus an order-type keyword. Most of these keywords only
				// count when "BALANCE DUE" is absent, and "PHONE" also requires that "FINAL
				// PICKUP" is absent.
				if(messages.Any(x => x.Body.ToUpperInvariant().Contains("CARRY OUT")) || 
					messages.Any(x => x.Body.ToUpperInvariant().Contains("EAT IN")) || 
					messages.Any(x => x.Body.ToUpperInvariant().Contains("EAT OUT")) || 
					(messages.Any(x => x.Body.ToUpperInvariant().Contains("ONLINE ORDER")) && !messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE"))) || 
					(messages.Any(x => x.Body.ToUpperInvariant().Contains("DRIVE-THRU")) && !messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE"))) ||
					(messages.Any(x => x.Body.ToUpperInvariant().Contains("DRIVETHRU")) && !messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE"))) ||
					(messages.Any(x => x.Body.ToUpperInvariant().Contains("DRIVE THRU")) && !messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE"))) ||
					(messages.Any(x => x.Body.ToUpperInvariant().Contains("ON-THE-GO:")) && !messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE"))) ||
					(messages.Any(x => x.Body.ToUpperInvariant().Contains("PHONE")) && !messages.Any(x => x.Body.ToUpperInvariant().Contains("FINAL PICKUP")) && !messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE"))))
				{
					// Any of these exclusion keywords sends the set on to the later checks.
					// Otherwise the set is an Action when CheckIfAction holds, and a Sale when it
					// does not.
					if (!messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE")))
					{
						if (!messages.Any(x => x.Body.ToUpperInvariant().Contains("*CANCEL*")))
						{
							if (!messages.Any(x => x.Body.ToUpperInvariant().Contains("*NO SALE*")))
							{
								if (!messages.Any(x => x.Body.ToUpperInvariant().Contains("*REFUND*")))
								{
									if (!messages.Any(x => x.Body.ToUpperInvariant().Contains("PAID OUT")))
									{
										if (!messages.Any(x => x.Body.ToUpperInvariant().Contains("SALESPERSON")))
										{
											if (CheckIfAction(messages))
											{
												return DataType.Action;
											}

											return DataType.Sale;
										}
									}
								}
							}
						}
					}
				}
			}

			// Cancel, no-sale and refund are tested in this order, so a set containing both
			// "*CANCEL*" and "*REFUND*" becomes Void.
			if (messages.Any(x => x.Body.ToUpperInvariant().Contains("*CANCEL*")))
			{
				return DataType.Void;
			}

			if (messages.Any(x => x.Body.ToUpperInvariant().Contains("*NO SALE*")))
			{
				return DataType.NoSale;
			}

			if (messages.Any(x => x.Body.ToUpperInvariant().Contains("*REFUND*")))
			{
				return DataType.Refund;
			}

			// && binds tighter than ||, so each keyword pairs with its own "BALANCE DUE" test. Any
			// dated set mentioning "BALANCE DUE" ends up here. So do dated online orders that the
			// Sale branch turned away only because of "PAID OUT" or "SALESPERSON".
			if (CheckIfHasDate(messages) && (
					(messages.Any(x => x.Body.ToUpperInvariant().Contains("DRIVE-THRU")) && messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE"))) ||
					 messages.Any(x => x.Body.ToUpperInvariant().Contains("DRIVETHRU")) && messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE")) || 
					 messages.Any(x => x.Body.ToUpperInvariant().Contains("DRIVE THRU")) && messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE")) ||
					 messages.Any(x => x.Body.ToUpperInvariant().Contains("ON-THE-GO:")) && messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE")) ||
					 messages.Any(x => x.Body.ToUpperInvariant().Contains("PHONE")) && messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE")) ||
					 messages.Any(x => x.Body.ToUpperInvariant().Contains("ONLINE ORDER")) && !messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE")) ||
					 messages.Any(x => x.Body.ToUpperInvariant().Contains("BALANCE DUE"))))
			{
				return DataType.Action;
			}

			// Among dated sets with "SALESPERSON", "PAID OUT" wins over "SAFE DROP", and any other
			// such set is a Summary.
			if (CheckIfHasDate(messages))
			{
				if (messages.Any(x => x.Body.ToUpperInvariant().Contains("SALESPERSON")))
				{
					if (messages.Any(x => x.Body.ToUpperInvariant().Contains("PAID OUT")))
					{
						return DataType.PaidOut;
					}

					if (messages.Any(x => x.Body.ToUpperInvariant().Contains("SAFE DROP")))
					{
						return DataType.CashDrop;
					}

					return DataType.Summary;
				}
			}

			// The clock checks need no date and come last. "CLOCK-IN" wins when both markers are
			// present.
			if (messages.Any(x => x.Body.ToUpperInvariant().Contains("CLOCK-IN")))
			{
				return DataType.ClockIn;
			}

			if (messages.Any(x => x.Body.ToUpperInvariant().Contains("CLOCK-OUT")))
			{
				return DataType.ClockOut;
			}

			// This is the result for anything left over, including an empty list.
			return DataType.Undefined;
		}
	}
}
