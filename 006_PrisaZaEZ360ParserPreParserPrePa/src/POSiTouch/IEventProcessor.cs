/*
 * Declares handlers for POSiTouch journal entries. They start a sale or a transaction, apply an
 * event to an existing transaction, and hand cash operations and time clock entries to the sender.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Messages;
using System.Diagnostics.CodeAnalysis;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
    /// <summary>
    /// Process <see cref="JournalEntry"> JournalEntries according to their <see cref="EventType">.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "No need for documentation in inernal interfaces.")]
    [SuppressMessage("SonarLint.CodeSmell", "S2344:Enumeration type names should not have \"Flags\" or \"Enum\" suffixes", Justification = "\"EventType\" is a name from POSiTouch events types. It should be left for better readability.")]
    internal interface IEventProcessor
    {
        void ProcessBeginSale(JournalEntry journalEntry, Message message);
        /// <summary>
        /// Only this method and ProcessExistingTransactionEvent take a MessageType. The other three
        /// receive just the entry and its Message.
        /// </summary>
        void ProcessTransactionStarted(JournalEntry journalEntry, MessageType messageType, Message message);
        void ProcessExistingTransactionEvent(JournalEntry journalEntry, MessageType messageType, Message message);
        /// <summary>
        /// This method and PassTimeClockToSender correspond by name to IMessageSender's
        /// ParseCashOperation and ParseTimeClock.
        /// </summary>
        void PassCashOperationToSender(JournalEntry journalEntry, Message message);
        void PassTimeClockToSender(JournalEntry journalEntry, Message message);
    }
}
