/*
 * Carries the counts of one Sender round: messages sent per type and requests sent, then the queue
 * lengths left afterwards. Sender passes the REPORTS and DATA queue lengths summed as queueData.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParser.Senders
{
    /// <summary>
    /// Counts of one send round: what was sent, and what is still queued afterwards.
    /// </summary>
    public class SenderStatisticsEventArgs : EventArgs
    {
        /// <summary>
        /// The parameters are the four sent counts, the request count, then the five queue lengths.
        /// Callers must keep this order, since every parameter is a plain int and the compiler
        /// cannot catch a swap.
        /// </summary>
        public SenderStatisticsEventArgs(
            int sentActions, int sentCashOperations, int sentTimeClocks, int sentTransactions,
            int sentRequests, int queueAction, int queueCashOperation, int queueTimeClock,
            int queueTransaction, int queueData)
        {
            SentActions = sentActions;
            SentCashOperations = sentCashOperations;
            SentTimeClocks = sentTimeClocks;
            SentTransactions = sentTransactions;
            SentRequests = sentRequests;
            QueueAction = queueAction;
            QueueCashOperation = queueCashOperation;
            QueueTimeClock = queueTimeClock;
            QueueTransaction = queueTransaction;
            QueueData = queueData;
        }

        public int SentActions { get; }
        public int SentCashOperations { get; }
        public int SentTimeClocks { get; }
        public int SentTransactions { get; }
        public int SentRequests { get; }
        public int QueueAction { get; }
        public int QueueCashOperation { get; }
        public int QueueTimeClock { get; }
        public int QueueTransaction { get; }
        public int QueueData { get; }
    }
}
