using System;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Enums;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Factories
{
    /// <summary>
    /// Maps the first event of a collection to the message type it is sent as.
    /// </summary>
    internal static class MessageTypeFactory
    {
        /// <summary>
        /// Time clock events give a time clock, the other events that are not part of a check
        /// (drawer, print, gift card, data requests) give data, and check events a transaction.
        /// </summary>
        public static MessageType GetMessageType(EventTypes eventType)
        {
            switch (eventType)
            {
                case EventTypes.TimeClock:
                case EventTypes.TimeIn:
                case EventTypes.TimeOut:
                    return MessageType.TIME_CLOCK;
            }

            if (Enum.IsDefined(typeof(EventTypesNotTransaction), (int)eventType))
            {
                return MessageType.DATA;
            }

            return MessageType.TRANSACTION;
        }
    }
}
