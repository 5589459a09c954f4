/*
 * Declares handlers for Gilbarco journal entries, one per kind of event. They cover beginning a
 * sale, starting and cancelling a refund, starting a transaction, resuming a transaction with or
 * without an original number, and applying an event to an existing transaction.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco.Entities;
using System.Diagnostics.CodeAnalysis;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco
{
    /// <summary>
    /// Process <see cref="JournalEntry"> JournalEntries according to their <see cref="EventType">.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    [SuppressMessage("SonarLint.CodeSmell", "S2344:Enumeration type names should not have \"Flags\" or \"Enum\" suffixes", Justification = "\"EventType\" is a name from Gilbarco events types. It should be left for better readability.")]
    internal interface IEventProcessor
    {
        void ProcessBeginSale(JournalEntry journalEntry, Message message);
        void ProcessRefundStarted(JournalEntry journalEntry, Message message);
        void ProcessRefundCancelled(JournalEntry journalEntry, Message message);
        /// <summary>
        /// This method and ProcessExistingTransactionEvent also take a MessageType. The other
        /// handlers receive only the entry and its Message.
        /// </summary>
        void ProcessTransactionStarted(JournalEntry journalEntry, MessageType messageType, Message message);
        void ProcessTransactionResumeWithOrigNumber(JournalEntry journalEntry, Message message);
        void ProcessTrnasactionResume(JournalEntry journalEntry, Message message);
        void ProcessExistingTransactionEvent(JournalEntry journalEntry, MessageType messageType, Message message);
    }
}
