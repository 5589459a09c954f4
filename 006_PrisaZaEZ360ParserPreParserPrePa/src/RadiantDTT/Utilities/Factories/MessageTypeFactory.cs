using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums;
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Factories
{
    /// <summary>
    /// Maps register events to sales, labor or payment-operation message types.
    /// </summary>
    internal static class MessageTypeFactory
    {
        private static readonly IDictionary<EventType, MessageType> Dictionary = new Dictionary<EventType, MessageType>()
        {
            { EventType.StartTran, MessageType.RadiantDTTSales },
            { EventType.StoreTran, MessageType.RadiantDTTSales },
            { EventType.RecallTran, MessageType.RadiantDTTSales },
            { EventType.NoSalesTran, MessageType.RadiantDTTSales },
            { EventType.CancelTran, MessageType.RadiantDTTSales },
            { EventType.RefundSalesTran, MessageType.RadiantDTTSales },
            { EventType.ClockIn, MessageType.RadiantDTTLabor },
            { EventType.ClockOut, MessageType.RadiantDTTLabor },
            { EventType.BreakInfo, MessageType.RadiantDTTLabor },
            { EventType.MealInfo, MessageType.RadiantDTTLabor },
            { EventType.PaidIn, MessageType.RadiantDTTPaymentOperations },
            { EventType.PaidOut, MessageType.RadiantDTTPaymentOperations },
            { EventType.Loan, MessageType.RadiantDTTPaymentOperations },
            { EventType.PickUp, MessageType.RadiantDTTPaymentOperations },
            { EventType.GiftCardCashOut, MessageType.RadiantDTTPaymentOperations },
            { EventType.CashBack, MessageType.RadiantDTTPaymentOperations }
        };

        /// <summary>
        /// The first event with a mapped type wins; if none is mapped, the result stays Pos,
        /// including for an empty collection.
        /// </summary>
        public static MessageType GetMessageType(ICollection<RadiantEvent> radiantEvents)
        {
            var messageType = MessageType.Pos;

            foreach (var radiantEvent in radiantEvents)
            {
                if (Dictionary.TryGetValue(radiantEvent.EventType, out var type))
                {
                    messageType = type;
                    break;
                }
            }

            return messageType;
        }
    }
}
