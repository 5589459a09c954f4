/*
 * Three calls, each taking a ProtoTransaction: one for transactions, one for cash operations and
 * one for time clock records. Unlike the Gilbarco sender, it has a time clock call and no report
 * call.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using System.Diagnostics.CodeAnalysis;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
    /// <summary>
    /// Sends trnasactions via <see cref="PreParserMessageSender"/>.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    internal interface IMessageSender
    {
        void ParseTransaction(ProtoTransaction protoTransaction);
        void ParseCashOperation(ProtoTransaction protoTransaction);
        void ParseTimeClock(ProtoTransaction protoTransaction);
    }
}
