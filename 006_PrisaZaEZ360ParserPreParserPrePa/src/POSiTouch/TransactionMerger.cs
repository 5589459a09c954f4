/*
 * Joins a continuation proto-transaction onto the suspended transaction it resumes, using the
 * repository's original-id lookup, and returns the merged suspended object; on failure it returns
 * null.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Repositories;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
    /// <summary>
	///   A default implementation of <see cref="ITransactionMerger" />.
	/// </summary>
	internal class TransactionMerger : ITransactionMerger
    {
        private readonly ILogging _logger;
        private readonly ITransactionRepository _transactionRepository;

		/// <summary>
		/// Initializes a new instance of the <see cref="TransactionMerger"/> class.
		/// </summary>
		/// <param name="transactionRepository">
		/// The transaction Repository.
		/// </param>
        public TransactionMerger(ITransactionRepository transactionRepository)
        {
            _logger = MainLogger.GetLogger;
            _transactionRepository = transactionRepository;
        }

        public ProtoTransaction MergeTransactionByOriginalNumber(ProtoTransaction protoTransaction)
        {
            var matchingTransaction = _transactionRepository.GetMatchingSuspendedTransactionByOriginalId(protoTransaction);

            if (matchingTransaction != null)
            {
                // The new actions are appended after the existing ones, in their own order.
                foreach (var action in protoTransaction.Actions)
                    matchingTransaction.Actions.Add(action);
               
                // The merged transaction leaves the suspended list and is not re-added here; what
                // happens to it next is up to the caller.
                _transactionRepository.RemoveSuspendedTransactinon(matchingTransaction);
                _logger.Trace("Merge successful.");
                // Setting LastTransactionId to the new id lets a later continuation, whose
                // original id equals this one, match it again if it is suspended once more.
                // IsWeird ends up as the IsWeird element in RawData.
                matchingTransaction.LastTransactionId = protoTransaction.Id;
                matchingTransaction.IsWeird = true;
                return matchingTransaction;
            }

            // On no match the incoming proto is left unchanged.
            _logger.Warning("Unsuccessful merge (by original number).");
            return null;
        }
    }
}
