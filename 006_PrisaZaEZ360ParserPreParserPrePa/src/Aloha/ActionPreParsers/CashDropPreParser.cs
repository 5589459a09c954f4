/*
 * Maps a cash drop action onto a new CashOperation by copying its identity, location, register and
 * time fields one to one, with RawData produced by the action's GenerateOutputRawData.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;
using PrisaZa.BriteFen.Objects.CashOperations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.ActionPreParsers
{
    class CashDropPreParser
    {
        public CashOperation PreParseCashDrop(CashDropAction cashDropAction)
        {
            // CreatedOn and UtcTime both take the action's UtcTime, and VideoDateTime reuses
            // TransactionDate; a null action throws NullReferenceException at the first property
            // read.
            var cashDropReturnItem = new CashOperation
            {
                Checksum = cashDropAction.Checksum,
                Location = cashDropAction.Location,
                CreatedOn = cashDropAction.UtcTime,
                RawData = cashDropAction.GenerateOutputRawData(),
                Register = cashDropAction.Register,
                TransactionDate = cashDropAction.TransactionDate,
                VideoDateTime = cashDropAction.TransactionDate,
                RawDataID = cashDropAction.RawDataID,
                LocalTime = cashDropAction.LocalTime,
                Utc = cashDropAction.Utc,
                UtcTime= cashDropAction.UtcTime
            };
            return cashDropReturnItem;
        }
    }
}
