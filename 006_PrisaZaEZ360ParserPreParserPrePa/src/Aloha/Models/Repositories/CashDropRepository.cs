using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Helpers;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Logging;
using System;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories
{
	/// <summary>
	/// Cash drop repository.
	/// </summary>
	internal class CashDropRepository
	{
		/// <summary>
		/// Local logging.
		/// </summary>
		private readonly ILogging logger = MainLogger.GetLogger;

		/// <summary>
		/// Constructor for <see cref="CashDropRepository"/>.
		/// </summary>
		public CashDropRepository()
		{
			CashDropCollection = new List<CashDropAction>();
		}

		/// <summary>
		/// List of cash drop <see cref="CashDropAction"/> collection.
		/// </summary>
		public List<CashDropAction> CashDropCollection { get; }

		/// <summary>
		/// Adds new cash drop to collection.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="checksum"></param>
		/// <param name="utc"></param>
		/// <param name="location"></param>
		/// <param name="controller"></param>
		/// <param name="register"></param>
		public void AddNewCashDrop(SpyMessage message, ulong checksum, long utc, PrisaZa.BriteFen.Objects.Locations.Location location, PrisaZa.BriteFen.Objects.Locations.Controller controller, PrisaZa.BriteFen.Objects.Locations.Register register)
		{
			var cashDrop = new CashDropAction
			{
				CheckID = message.CheckID,
				IsProcessed = false,
				RawData = message.Body,
				RawDataID = message.RawDataID,
				Register = register,
				Location = location,
				Controller = controller,
				Checksum = checksum,
				Utc = utc,
			};

			var receivedOn = message.Body?.Attribute("ReceivedOn")?.Value ?? string.Empty;
			var eventTime = message.Body?.Attribute("EventTime")?.Value ?? string.Empty;

			// utc is an offset in minutes added to UTC to get local time, for example -300 shifts
			// 12:00 UTC to 07:00.
			var dateReceivedOn = message.UtcTime.AddMinutes(utc);

			var dateReceivedParsedSuccessfully = DateTime.TryParse(receivedOn, out var dateTimeReceivedOn);

			if (dateReceivedParsedSuccessfully)
			{
				dateTimeReceivedOn = dateTimeReceivedOn.AddMinutes(utc);
			}

			// EventTime supplies the time of day and the shifted UtcTime supplies the date.
			cashDrop.TransactionDate = ModelHelper.ExtractTime(dateReceivedOn, eventTime, out var parsingSuccessful);
			if (!parsingSuccessful)
			{
				this.logger.Warning($"Error while parsing event time in transaction date generation method: {cashDrop.CheckID}.");
			}

			// If ReceivedOn parsed and falls on another day of the month, the date is moved by the
			// difference between the calendar dates. Across a month end, for example the 1st versus
			// the 31st, this shifts by one day.
			if ((dateReceivedParsedSuccessfully) && (dateTimeReceivedOn.Day != cashDrop.TransactionDate.Day))
			{
				cashDrop.TransactionDate = cashDrop.TransactionDate.AddDays((dateTimeReceivedOn.Date - cashDrop.TransactionDate.Date).Days);
			}

			cashDrop.UtcTime = message.UtcTime;
			// LocalTime is the adjusted transaction date, while UtcTime keeps the original message
			// time.
			cashDrop.LocalTime = cashDrop.TransactionDate;

			CashDropCollection.Add(cashDrop);
		}
	}
}
