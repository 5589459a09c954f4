/*
 * Builds Check objects from a SpyMessage and its Message and collects them in Checks. AddCheck
 * fills every header field and the item list through DataProcessor, copies the metadata, and then
 * derives TransactionDate from the open date before appending.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models.Helpers;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models
{
    public class CheckRepository
    {
        #region Constructor

        public CheckRepository()
        {
            Checks = new List<Check>();
            DataProcessor = new DataProcessor();
        }

        #endregion

        #region Access-Control

        public List<Check> Checks { get; }
        private DataProcessor DataProcessor { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Here m is the SpyMessage and message is the Message, which is the reverse of the
        /// parameter names used in the other repositories.
        /// </summary>
        public void AddCheck(SpyMessage m, Message message)
        {
            var check = new Check
            {
                Number = m.CheckID.ToString(),
                Cancelled = DataProcessor.Cancelled(m),
                EmployeeName = DataProcessor.EmployeeName(m),
                EmployeeNumber = DataProcessor.EmployeeNumber(m),
                Reopened = DataProcessor.Reopened(m),
                SubTotal = DataProcessor.SubTotal(m),
                Tax = DataProcessor.Tax(m),
                TerminalName = DataProcessor.TerminalName(m),
                TerminalId = DataProcessor.TerminalId(m),
                Total = DataProcessor.Total(m),
                Type = DataProcessor.Type(m),
                CheckOpenDate = DataProcessor.CheckOpenDate(m),
                CheckCloseDate = DataProcessor.CheckCloseDate(m),
                Items = DataProcessor.Items(m),
                RawDataID = m.RawDataID,
                Checksum = message.Checksum,
                LocalTime = message.LocalTime,
                Utc = message.Utc,
                UtcTime = message.UtcTime,
                Location = m.Location,
                Register = m.Register,
                Tip = DataProcessor.Tip(m),
                BohDate = DataProcessor.BohDate(m),
                CtrlDate = DataProcessor.CtrlDate(m)
            };

            // TransactionDate is parsed from CheckOpenDate with the invariant culture, so a
            // culture-specific date format may not parse. With AdjustToUniversal, a value that
            // carries a time zone offset is shifted to UTC. If parsing fails, including for a null
            // or empty string, TransactionDate keeps default(DateTime) and the check is still
            // added.
            DateTime transactionDate;
            if (DateTime.TryParse(check.CheckOpenDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal,
                out transactionDate))
            {
                check.TransactionDate = transactionDate;
            }

            Checks.Add(check);
        }

		#endregion
	}
}
