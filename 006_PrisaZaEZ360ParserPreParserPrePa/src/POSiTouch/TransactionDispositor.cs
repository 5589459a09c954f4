/*
 * Sends a finished proto-transaction to the message sender method that matches its Type (cash
 * operation, transaction or time clock), then writes a trace line with the transaction id.
 */
using System;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
    /// <summary>
	///   A default implementation of <see cref="ITransactionDispositor" />.
	/// </summary>
	internal class TransactionDispositor : ITransactionDispositor
    {
        private readonly ILogging _logger;
        private readonly IMessageSender _messageSender;

		/// <summary>
		/// Initializes a new instance of the <see cref="TransactionDispositor"/> class.
		/// </summary>
		/// <param name="messageSender">
		///   The objectSender.
		/// </param>
        public TransactionDispositor(IMessageSender messageSender)
        {
            _logger = MainLogger.GetLogger;
            _messageSender = messageSender;
        }
        
        public void DirectTransactionByType(ProtoTransaction transaction)
        {
            // Any other Type falls through: nothing is sent and nothing is logged.
            switch (transaction.Type)
            {
                case MessageType.CASH_OPERATION:
                    _messageSender.ParseCashOperation(transaction);
                    // The trace is written only after the send call returns, so a send that throws
                    // leaves no log line here.
                    _logger.Trace(string.Format("Cash operation was generated (TransactionID={0})", transaction.Id));
                    break;
                case MessageType.TRANSACTION:
                    _messageSender.ParseTransaction(transaction);
                    _logger.Trace(string.Format("Transaction was generated (TransactionID={0})", transaction.Id));
                    break;
                case MessageType.TIME_CLOCK:
                    _messageSender.ParseTimeClock(transaction);
                    _logger.Trace(string.Format("Time clock was generated (TransactionID={0})", transaction.Id));
                    break;
            }
        }
    }
}
