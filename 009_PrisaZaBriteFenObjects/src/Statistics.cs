/*
 * Counters for one parser process, identified by its ParserType and process ID. Parsed, sent and
 * queued counts are plain settable properties that callers update. ParsedMessages and Queue are
 * totals computed on each read and never stored. Clear zeroes every counter and resets the start
 * and stop times while keeping the identity.
 */
namespace PrisaZa.BriteFen.Objects
{
	using PrisaZa.BriteFen.Objects.Parsers;
	using System;

	public class Statistics
	{
        public Statistics(ParserType parserType, long processID)
        {
            ParserType = parserType;
            ProcessID = processID;
        }

        public ParserType ParserType { get; }
		public long ProcessID { get; }

        public DateTime Started { get; set; }
		public DateTime Stopped { get; set; }

		/// <summary>
		/// Sums four of the parsed counters; ParsedRawData and ParsedReports are left out. Example:
		/// 2 actions, 0 cash operations, 1 time clock and 3 transactions give 6.
		/// </summary>
		public long ParsedMessages => ParsedActions
			+ ParsedCashOperations
			+ ParsedTimeClocks
			+ ParsedTransactions;
		public long ParsedActions { get; set; }
		public long ParsedCashOperations { get; set; }
		public long ParsedTimeClocks { get; set; }
		public long ParsedTransactions { get; set; }
		public long ParsedRawData { get; set; }

        public long SentRequests { get; set; }
        public long SentActions { get; set; }
        public long SentCashOperations { get; set; }
        public long SentTransactions { get; set; }
		public long SentTimeClocks { get; set; }
		public long SentData { get; set; }

		/// <summary>
		/// Unlike ParsedMessages, this total includes the data queue. Example: 1 action, 2
		/// transactions and 4 data items give 7.
		/// </summary>
		public long Queue => QueueAction
			+ QueueCashOperation
			+ QueueTimeClock
			+ QueueTransaction
			+ QueueData;
		public long QueueAction { get; set; }
		public long QueueCashOperation { get; set; }
		public long QueueTransaction { get; set; }
		public long QueueTimeClock { get; set; }
		public long QueueData { get; set; }

		public long ParsedReports { get; set; }

        public void Clear()
        {
            ParsedActions = 0;
            ParsedCashOperations = 0;
            ParsedTimeClocks = 0;
            ParsedTransactions = 0;
            ParsedRawData = 0;

            SentRequests = 0;
            SentActions = 0;
            SentCashOperations = 0;
            SentTransactions = 0;
            SentTimeClocks = 0;
            SentData = 0;

            QueueAction = 0;
            QueueCashOperation = 0;
            QueueTimeClock = 0;
            QueueTransaction = 0;
            QueueData = 0;

            ParsedReports = 0;

            // DateTime.MinValue marks both times as unset after a reset.
            Started = DateTime.MinValue;
            Stopped = DateTime.MinValue;
        }

        /// <summary>
        /// Shows only the parsed counters; the sent counts, queue counts and times are omitted.
        /// </summary>
        public override string ToString()
		{
			return $"[{GetType().Name}: ParserType={ParserType}, ProcessID={ProcessID}, ParsedRawData={ParsedRawData}, ParsedActions={ParsedActions}, ParsedTimeClocks={ParsedTimeClocks}, ParsedTransactions={ParsedTransactions}, ParsedCashOperations={ParsedCashOperations}]";
		}
    }
}
