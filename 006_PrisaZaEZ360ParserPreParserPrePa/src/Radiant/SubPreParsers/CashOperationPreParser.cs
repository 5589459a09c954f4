/*
 * Builds a CashOperation from a batch of messages by copying the first message's time stamps and
 * attaching the given location, and reads no later message in the list.
 */
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.SubPreParsers
{
    class CashOperationPreParser : IBasicPreParser
    {

        public CashOperationPreParser()
        {
        }

        public IPreParserObject Parse(List<Message> messages, Location location)
        {
            CashOperation cashOperation = new CashOperation();

            cashOperation.UtcTime = messages.FirstOrDefault().UtcTime;
            cashOperation.Utc = messages.FirstOrDefault().Utc;
            cashOperation.LocalTime = messages.FirstOrDefault().LocalTime;
            cashOperation.Location = location;

            // The first message's ID fills both RawDataID and ID, so the cash operation keeps the
            // identity of the raw message it came from.
            cashOperation.RawDataID = messages.FirstOrDefault().ID;
            cashOperation.ID = messages.FirstOrDefault().ID;

            return cashOperation;
        }
    }
}
