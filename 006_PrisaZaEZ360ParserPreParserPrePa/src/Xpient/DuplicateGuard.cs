/*
 * Detects repeated event checksums in one of two modes, fixed at construction. With extended
 * history it remembers the last 20 distinct accepted checksums in arrival order. Otherwise it
 * compares each checksum only with the one seen just before it.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient
{
    using System.Collections.Generic;

    internal class DuplicateGuard
    {
        /// <summary>
        /// Once 20 checksums are held, the oldest is dropped, so a checksum passes again after 20
        /// other distinct ones have arrived.
        /// </summary>
        private const int MaxHistoryLength = 20;

        private readonly bool _extendedEventHistory;

        /// <summary>
        /// Stays null unless extended history is on.
        /// </summary>
        private readonly Queue<string> _eventOccurencies;

        private string _lastOccurence;

        public DuplicateGuard(bool extendedEventHistory)
        {
            _extendedEventHistory = extendedEventHistory;
            if (_extendedEventHistory)
            {
                _eventOccurencies = new Queue<string>();
            }
        }

        public bool CheckIfDuplicate(string checksum)
        {
            if (_extendedEventHistory)
            {
                // A duplicate is not enqueued again, so it keeps its original place and ages out
                // on schedule.
                if (_eventOccurencies.Contains(checksum))
                {
                    return true;
                }

                if (_eventOccurencies.Count >= MaxHistoryLength)
                {
                    _eventOccurencies.Dequeue();
                }

                _eventOccurencies.Enqueue(checksum);
                return false;
            }
            // Every checksum, duplicate or not, becomes the new comparison value, so A, B, A is
            // not flagged but A, A is.
            var isDuplicate = _lastOccurence == checksum;
            _lastOccurence = checksum;
            return isDuplicate;
        }
    }
}
