/*
 * Builds a Transaction for sale, void, no-sale, refund and action batches. Only the first message
 * is read: its UtcTime, Utc and LocalTime are copied, its ID goes to both RawDataID and ID, and
 * the caller's location is attached.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.SubPreParsers
{
    internal class TransactionPreParser : IBasicPreParser
    {

        public TransactionPreParser()
        {

        }

        public IPreParserObject Parse(List<Message> messages, Location location)
        {
            Transaction transaction = new Transaction();

            transaction.UtcTime = messages.FirstOrDefault().UtcTime;
            transaction.Utc = messages.FirstOrDefault().Utc;
            transaction.LocalTime = messages.FirstOrDefault().LocalTime;
            transaction.Location = location;

            transaction.RawDataID = messages.FirstOrDefault().ID;
            transaction.ID = messages.FirstOrDefault().ID;

            return transaction;
        }

    }
}
