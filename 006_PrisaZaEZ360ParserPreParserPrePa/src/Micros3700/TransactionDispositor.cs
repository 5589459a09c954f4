/*
 * Routes a transaction by its type to the sender method for transactions, time clocks or cash
 * operations, or marks its messages as unsupported data when the type is unknown.
 */
using System;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700
{
    internal class TransactionDispositor : ITransactionDispositor
    {
        private readonly IMessageSender _messageSender;

        public TransactionDispositor(IMessageSender messageSender)
        {
            _messageSender = messageSender;
        }

        public void DirectTransaction(Micros3700Transaction transaction)
        {
            // Any other value, such as a combined flag, throws ArgumentOutOfRangeException, which
            // the processor's dispatch catches and records as invalid input on that event's
            // messages.
            switch (transaction.Type)
            {
                case MessageType.TRANSACTION:
                    SendTransaction(transaction);
                    break;
                case MessageType.TIME_CLOCK:
                    SendTimeClock(transaction);
                    break;
                case MessageType.CASH_OPERATION:
                    SendCashOperation(transaction);
                    break;
                case MessageType.UNKNOWN:
                    DisposeJunk(transaction);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SendCashOperation(Micros3700Transaction transaction)
        {
            _messageSender.SendCashOperation(transaction);
        }

        private void SendTimeClock(Micros3700Transaction transaction)
        {
            _messageSender.SendTimeClock(transaction);
        }

        private void SendTransaction(Micros3700Transaction transaction)
        {
            _messageSender.SendTransaction(transaction);
        }

        private static void DisposeJunk(Micros3700Transaction transaction)
        {
            // Marks every message of every event in the transaction, not just the latest event's,
            // as unsupported; nothing is sent.
            transaction.Events.SelectMany(e => e.Messages).ForEach(m => { m.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA; });
        }
    }
}
