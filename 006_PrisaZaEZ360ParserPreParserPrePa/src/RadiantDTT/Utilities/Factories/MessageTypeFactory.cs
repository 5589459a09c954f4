/*
 * Classifies a group of events as a transaction, time-clock, cash-operation or generic data
 * message by looking up each event's type in a fixed table.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums;
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Factories
{
    internal static class MessageTypeFactory
    {
        /// <summary>
        /// Only these sixteen event types carry a message type. Others, such as Sod, RegisterOpen
        /// or TenderTran, have no entry and never decide the result.
        /// </summary>
        private static readonly IDictionary<EventType, MessageType> Dictionary = new Dictionary<EventType, MessageType>()
        {
            { EventType.StartTran, MessageType.TRANSACTION },
            { EventType.StoreTran, MessageType.TRANSACTION },
            { EventType.RecallTran, MessageType.TRANSACTION },
            { EventType.NoSalesTran, MessageType.TRANSACTION },
            { EventType.CancelTran, MessageType.TRANSACTION },
            { EventType.RefundSalesTran, MessageType.TRANSACTION },
            { EventType.ClockIn, MessageType.TIME_CLOCK },
            { EventType.ClockOut, MessageType.TIME_CLOCK },
            { EventType.BreakInfo, MessageType.TIME_CLOCK },
            { EventType.MealInfo, MessageType.TIME_CLOCK },
            { EventType.PaidIn, MessageType.CASH_OPERATION },
            { EventType.PaidOut, MessageType.CASH_OPERATION },
            { EventType.Loan, MessageType.CASH_OPERATION },
            { EventType.PickUp, MessageType.CASH_OPERATION },
            { EventType.GiftCardCashOut, MessageType.CASH_OPERATION },
            { EventType.CashBack, MessageType.CASH_OPERATION }
        };

        /// <summary>
        /// The first event with a mapped type wins; if none is mapped, the result stays DATA,
        /// including for an empty collection.
        /// </summary>
        public static MessageType GetMessageType(ICollection<RadiantEvent> radiantEvents)
        {
            var messageType = MessageType.DATA;

            // The order of the collection decides, not the order of the table. Events [ClockIn,
            // StartTran] give TIME_CLOCK, and [Sod, StartTran] give TRANSACTION because Sod is
            // skipped.
            foreach (var radiantEvent in radiantEvents)
            {
                // TryGetValue avoids an exception for unmapped types, so those events are simply
                // passed over.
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
