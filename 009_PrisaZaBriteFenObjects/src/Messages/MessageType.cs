/*
 * Bit-flag message kinds that combine with bitwise OR; ALL sets the six bits up to REPORT
 * (0b111111), so HEARTBEAT, IMAGE and TRANSACTION_VECTORS fall outside it.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Messages
{
    [Flags]
    public enum MessageType
    {
        UNKNOWN = 0b00000000,
        TRANSACTION = 0b00000001,
        ACTION = 0b00000010,
        CASH_OPERATION = 0b00000100,
        DATA = 0b00001000,
        TIME_CLOCK = 0b00010000,
        REPORT = 0b00100000,
        ALL = TRANSACTION | ACTION | CASH_OPERATION | DATA | TIME_CLOCK | REPORT,
        // Message kinds that only SoftPOS raw messages carry.
        HEARTBEAT = 0b01000000,
        IMAGE = 0b10000000,
        TRANSACTION_VECTORS = 0b100000000
    }
}
