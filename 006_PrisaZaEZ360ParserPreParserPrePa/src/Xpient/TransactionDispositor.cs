/*
 * Decides, by event type, what happens to the transaction an event was just added to. Time-clock,
 * order-closing and cash types send the transaction and then clear it from its register and delete
 * it from the repository. Training-mode types only set the register flag and keep the transaction
 * open. CheckIfUsable holds a separate list of types that are rejected before any transaction
 * work.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    using System;

    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Repositories;

    internal class TransactionDispositor : ITransactionDispositor
    {
        private readonly IMessageSender _messageSender;

        private readonly ITransactionRepository _trnasactionRepository;

        public TransactionDispositor(IMessageSender messageSender, ITransactionRepository transactionRepository)
        {
            _messageSender = messageSender;
            _trnasactionRepository = transactionRepository;
        }

        public void DirectTransaction(XpientEvent xpientEvent, XpientTransaction transaction)
        {
            // Matching is exact and case-sensitive.
            switch (xpientEvent.Type)
            {
                case "LOG_IN":
                case "LOG_OUT":
                case "CLK_IN":
                case "CLK_OUT":
                case "BRK_ST":
                case "BRK_END":
                    {
                        SendTimeClock(transaction);
                        break;
                    }

                case "FINALIZE_ORD":
                case "NO_SALE":
                case "VOID_ORD":
                case "WST_ORD":
                case "RFD_ORD":
                case "CLR_ORD":
                    {
                        SendTransaction(transaction);
                        break;
                    }

                case "PAID_IN":
                case "PAID_OUT":
                case "EDIT_BANK":
                case "CASH_SKIM":
                    {
                        SendCashOperation(transaction);
                        break;
                    }

                case "TRN_MODE":
                    {
                        SetTrainingMode(value: true, transaction: transaction);
                        break;
                    }

                case "CLR_TRN_MODE":
                    {
                        SetTrainingMode(value: false, transaction: transaction);
                        break;
                    }

                default:
                    {
                        // Other types leave a transaction open to collect more events; only a
                        // transaction with Id 0 is sent at once, as a cash operation.
                        if (transaction.Id == 0)
                        {
                            SendCashOperation(transaction);
                        }

                        break;
                    }
            }
        }

        public bool CheckIfUsable(XpientEvent xpientEvent)
        {
            // Only these six types are rejected; any other value, including an unknown or null
            // type, counts as usable.
            switch (xpientEvent.Type)
            {
                case "DRW_ADT":
                case "DRW_CLS":
                case "MGR_OVRD":
                case "ST_DRW":
                case "LAUNCH_APP":
                case "PRT_ORD":
                    {
                        return false;
                    }
            }

            return true;
        }

        /// <summary>
        /// A transaction without a register is ignored here.
        /// </summary>
        private static void SetTrainingMode(bool value, XpientTransaction transaction)
        {
            var register = transaction.Register;
            if (register != null)
            {
                register.TrainingMode = value;
            }
        }

        /// <summary>
        /// Sending comes first, so if the sender throws, the transaction stays current and stored.
        /// Register is read without a null check, so it must be set before the transaction is
        /// directed.
        /// </summary>
        private void SendCashOperation(XpientTransaction transaction)
        {
            _messageSender.SendCashOperation(transaction);
            transaction.Register.ResetCurrentTransaction();
            _trnasactionRepository.DeleteTransaction(transaction);
        }

        private void SendTimeClock(XpientTransaction transaction)
        {
            _messageSender.SendTimeClock(transaction);
            transaction.Register.ResetCurrentTransaction();
            _trnasactionRepository.DeleteTransaction(transaction);
        }

        private void SendTransaction(XpientTransaction transaction)
        {
            _messageSender.SendTransaction(transaction);
            transaction.Register.ResetCurrentTransaction();
            _trnasactionRepository.DeleteTransaction(transaction);
        }
    }
}
