/*
 * Routes a finished ProtoTransaction to the MessageSender method that fits its type and traces the
 * result. It only sends; removing the transaction from the repository is left to the callers.
 */
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using Messages = PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    internal class TransactionDispositor : ITransactionDispositor
    {
        private readonly ILogging _logger;
        private readonly IMessageSender _messageSender;

        public TransactionDispositor(IMessageSender  messageSender)
        {
            _logger = MainLogger.GetLogger;
            _messageSender = messageSender;
        }

        public void DirectTransactionByType(Entities.ProtoTransaction transaction)
        {
            switch (transaction.Type)
            {
                case Messages.MessageType.CASH_OPERATION:
                    _messageSender.ParseCashOperation(transaction);
                    _logger.Trace($"Cash operation was generated (TransactionID={transaction.Id})");
                    break;
                case Messages.MessageType.REPORT:
                    _messageSender.ParseReport(transaction);
                    _logger.Trace($"Report was generated (TransactionID={transaction.Id})");
                    break;
                // Any type other than CASH_OPERATION and REPORT, TRANSACTION included, is sent as
                // a transaction.
                default:
                    _messageSender.ParseTransaction(transaction);
                    _logger.Trace($"Transaction was generated (TransactionID={transaction.Id})");
                    break;
            }
        }
    }
}
