/*
 * Builds CashDrop objects from a SpyMessage and its Message and keeps them in the CashDrops list;
 * each AddCashDrop call appends exactly one entry.
 */
using System.Collections.Generic;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models.Helpers;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
	internal class CashDropRepository
	{
		#region Constructor

		public CashDropRepository()
		{
			CashDrops = new List<CashDrop>();
			DataProcessor = new DataProcessor();
		}

		#endregion

		#region Access-Control

		public List<CashDrop> CashDrops { get; }
		private DataProcessor DataProcessor { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Number comes from the SpyMessage CheckID, the text fields come from DataProcessor, and
		/// Checksum, LocalTime, Utc and UtcTime come from the Message. Start and end dates use the
		/// StartDateTM and EndDateTM readers, not the StartDate and EndDate readers used for
		/// no-sales. TransactionDate is not set, so CashDropPreParser receives default(DateTime)
		/// for it.
		/// </summary>
		public void AddCashDrop(SpyMessage message, Message m)
		{
			var cashDrop = new CashDrop
			{
				Type = DataProcessor.Type(message),
				Number = message.CheckID.ToString(),
				IsReopened = DataProcessor.Reopened(message),
				TerminalName = DataProcessor.TerminalName(message),
				TerminalId = DataProcessor.TerminalId(message),
				EmployeeName = DataProcessor.EmployeeName(message),
				EmployeeNumber = DataProcessor.EmployeeNumber(message),
				Amount = DataProcessor.Amount(message),
				StartDate = DataProcessor.StartDateTM(message),
				EndDate = DataProcessor.EndDateTM(message),
				Checksum = m.Checksum,
				LocalTime = m.LocalTime,
				Location = message.Location,
				RawDataID = message.RawDataID,
				Register = message.Register,
				Utc = m.Utc,
				UtcTime = m.UtcTime,
				BohDate = DataProcessor.BohDate(message),
				CtrlDate = DataProcessor.CtrlDate(message)
			};

			CashDrops.Add(cashDrop);
		}

		#endregion
	}
}
