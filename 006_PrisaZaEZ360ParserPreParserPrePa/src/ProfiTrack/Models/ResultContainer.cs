/*
 * Holds the raw ProfiTrack transactions gathered. The collection starts as an empty List, so
 * callers can add to it at once.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.Models
{
    internal class ResultContainer
    {
        public ICollection<RawTransaction> RawTransactions { get; set; }

        public ResultContainer()
        {
            RawTransactions = new List<RawTransaction>();
        }
    }
}
