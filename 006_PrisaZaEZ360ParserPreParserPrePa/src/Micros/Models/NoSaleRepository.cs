/*
 * Builds NoSale objects from a SpyMessage and its Message and collects them in NoSales. AddNoSale
 * fills the text fields through DataProcessor, copies the metadata, and then derives
 * TransactionDate from StartDate before appending.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models.Helpers;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
    internal class NoSaleRepository
    {
        #region Constructor

        public NoSaleRepository()
        {
            NoSales = new List<NoSale>();
            DataProcessor = new DataProcessor();
        }

        #endregion

        #region Access-Control

        public List<NoSale> NoSales { get; }
        private DataProcessor DataProcessor { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Number comes from the SpyMessage CheckID. The dates use the StartDate and EndDate
        /// readers rather than the TM variants used for cash drops.
        /// </summary>
        public void AddNoSale(SpyMessage message, Message m)
        {
            var noSale = new NoSale
            {
                Number = message.CheckID.ToString(),
                EmployeeName = DataProcessor.EmployeeName(message),
			    IsReopened = DataProcessor.Reopened(message),
                Type = DataProcessor.Type(message),
                TerminalName = DataProcessor.TerminalName(message),
                TerminalId = DataProcessor.TerminalId(message),
                EmployeeNumber = DataProcessor.EmployeeNumber(message),
                StartDate = DataProcessor.StartDate(message),
                EndDate = DataProcessor.EndDate(message),
                Checksum = m.Checksum,
                LocalTime = m.LocalTime,
                Location = message.Location,
                RawDataID = message.RawDataID,
                Register = message.Register,
                Utc = m.Utc,
                UtcTime = m.UtcTime
            };

            // StartDate is parsed with the invariant culture and AdjustToUniversal, the same way
            // as for checks. If parsing fails, including for a null or empty string,
            // TransactionDate stays default(DateTime) and the record is still added.
            DateTime transactionDate;
		    if (DateTime.TryParse(noSale.StartDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal,
		        out transactionDate))
		    {
		        noSale.TransactionDate = transactionDate;
		    }

            NoSales.Add(noSale);
        }

        #endregion
    }
}
