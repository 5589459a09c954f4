/*
 * Three send calls, for cash operations, time clock records and transactions, each taking a
 * Micros3700Transaction. The caller decides which kind a transaction is before sending it.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700.Entities;
using System.Diagnostics.CodeAnalysis;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700
{
    /// <summary>
    /// Sends trnasactions via <see cref="MessageSender"/>.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    internal interface IMessageSender
    {
        void SendCashOperation(Micros3700Transaction microsTransaction);
        void SendTimeClock(Micros3700Transaction microsTransaction);
        void SendTransaction(Micros3700Transaction microsTransaction);
    }
}
