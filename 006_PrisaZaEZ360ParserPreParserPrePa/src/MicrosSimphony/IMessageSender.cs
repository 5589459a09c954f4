/*
 * Sends ProtoTransactions as cash operations, time clock records or transactions, depending on
 * which method is called. It also pushes a SimphonyOverlay to the text overlay, the one call that
 * takes no ProtoTransaction.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;
using System.Diagnostics.CodeAnalysis;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony
{
    /// <summary>
    /// Sends trnasactions via <see cref="MessageSender"/>.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    internal interface IMessageSender
    {
        void SendCashOperation(ProtoTransaction protoTransaction);
        void SendTimeClock(ProtoTransaction protoTransaction);
        void SendTransaction(ProtoTransaction protoTransaction);
        void PushMessageToTextOverlay(SimphonyOverlay message);
    }
}
