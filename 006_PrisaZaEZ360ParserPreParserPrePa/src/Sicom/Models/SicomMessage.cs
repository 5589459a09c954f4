/*
 * Bundles a location, its transaction groups, a repository and the source message into one object;
 * it holds data only and runs no logic.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.Models
{
    public class SicomMessage
    {
        public Location Location { get; set; }
        public ICollection<TransactionGroup> Groups { get; set; }
        public Repository Repository { get; set; }
        public Message BaseMessage { get; set; }
    }
}
