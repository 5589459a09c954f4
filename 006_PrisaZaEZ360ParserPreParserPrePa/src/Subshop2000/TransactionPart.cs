/*
 * Bit flags for the parts of a transaction. Each value is a distinct power of two, so parts can be
 * combined with bitwise OR; for example, HEADER | ITEMS = 5.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000
{
    [Flags]
    public enum TransactionPart
    {
        HEADER = 0x00000001,

        PAYMENTS = 0x00000002,

        ITEMS = 0x00000004,

        CASHDROP = 0x00000008,

        CASHIN = 0x00000010,

        CASHIN_ITEMS = 0x00000020,

        /// <summary>
        /// 64 is 0x40, the next bit after CASHIN_ITEMS at 0x20.
        /// </summary>
        PAIDOUT = 64
    }
}
