/*
 * Joins a newly started proto transaction onto a suspended one from the repository, matching
 * either by pump or by original transaction number. On a match, the new transaction's actions are
 * appended to the suspended one. That suspended transaction is then taken off the repository's
 * suspended list, flagged IsWeird and returned. On no match, a warning is logged and null is
 * returned. The merger does not put the result into the active list, and it leaves the new
 * transaction unchanged.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Repositories;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    internal class TransactionMerger : ITransactionMerger
    {
        private readonly ILogging _logger;
        private readonly ITransactionRepository _transactionRepository;

        public TransactionMerger(ITransactionRepository transactionRepository)
        {
            _logger = MainLogger.GetLogger;
            _transactionRepository = transactionRepository;
        }

        public Entities.ProtoTransaction MergeTransactionByPump(Entities.ProtoTransaction protoTransaction)
        {
            var matchingTransaction = _transactionRepository.GetMatchingSuspendedTransactionByPumpId(protoTransaction);
            if (matchingTransaction != null)
            {
                // The new actions go after the suspended ones, so the merged transaction's last
                // action is the newest entry.
                foreach (var action in protoTransaction.Actions)
                    matchingTransaction.Actions.Add(action);
                _transactionRepository.RemoveSuspendedTransactinon(matchingTransaction);
                _logger.Trace("Merge successful.");

                matchingTransaction.IsWeird = true;
                return matchingTransaction;
            }
            _logger.Warning("Unsuccessful merge (by pump id).");

            return null;
        }

        public Entities.ProtoTransaction MergeTransactionByOriginalNumber(Entities.ProtoTransaction protoTransaction)
        {
            var matchingTransaction = _transactionRepository.GetMatchingSuspendedTransactionByOriginalId(protoTransaction);
            if (matchingTransaction != null)
            {
                foreach (var action in protoTransaction.Actions)
                    matchingTransaction.Actions.Add(action);
                _transactionRepository.RemoveSuspendedTransactinon(matchingTransaction);
                _logger.Trace("Merge successful.");

                // The merged chain now answers to the new Id, so a later lookup by original number
                // compares against this number. A merge by pump leaves the value unchanged.
                matchingTransaction.LastTransactionId = protoTransaction.Id;
                matchingTransaction.IsWeird = true;
                return matchingTransaction;
            }
            _logger.Warning("Unsuccessful merge (by original number).");

            return null;
        }
    }
}
