/*
 * Holds one register system's statement table: for each message type, a SELECT, an UPDATE and a
 * VERIFY statement, filled in the constructor from virtual string properties. A subclass overrides
 * only the properties it needs; the rest stay empty strings. GetQuery fetches one statement by
 * message type and query type. GetVerify gathers every non-empty statement of one query type
 * across all message types. Lookups return an empty string or an empty list rather than null when
 * nothing is found.
 */
using System.Collections.Generic;
using System.Linq;

using PrisaZa.BriteFen.Database.SQLRepository.Enums;
using PrisaZa.BriteFen.Database.SQLRepository.Interfaces;
using PrisaZa.BriteFen.Database.SQLRepository.Models;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL {
	internal class ParserSQL : IParserSQL {
		#region Properties

		/// <summary>
		/// An empty value means the system has no statement for that message type and query type.
		/// GetQuery returns it as is, and GetVerify drops it.
		/// </summary>
		protected virtual string ActionSelect { get; } = string.Empty;
		protected virtual string ActionUpdate { get; } = string.Empty;
		protected virtual string ActionVerify { get; } = string.Empty;
		protected virtual string CashOperationSelect { get; } = string.Empty;
		protected virtual string CashOperationUpdate { get; } = string.Empty;
		protected virtual string CashOperationVerify { get; } = string.Empty;
		protected virtual string DataSelect { get; } = string.Empty;
		protected virtual string DataUpdate { get; } = string.Empty;
		protected virtual string DataVerify { get; } = string.Empty;
		protected virtual string ReportSelect { get; } = string.Empty;
		protected virtual string ReportUpdate { get; } = string.Empty;
		protected virtual string ReportVerify { get; } = string.Empty;
		protected virtual string TimeClockSelect { get; } = string.Empty;
		protected virtual string TimeClockUpdate { get; } = string.Empty;
		protected virtual string TimeClockVerify { get; } = string.Empty;
		protected virtual string TransactionSelect { get; } = string.Empty;
		protected virtual string TransactionUpdate { get; } = string.Empty;
		protected virtual string TransactionVerify { get; } = string.Empty;
		protected virtual string UnknownSelect { get; } = string.Empty;
		protected virtual string UnknownUpdate { get; } = string.Empty;
		protected virtual string UnknownVerify { get; } = string.Empty;

		#endregion

		#region Implementation of IParserSQL

		public ParserType ParserType { get; set; }

		/// <summary>
		/// Keyed by message type. SetQueries gives every key a list of three Query entries, in the
		/// order SELECT, UPDATE, VERIFY.
		/// </summary>
		protected SortedList<Objects.Messages.MessageType, IList<Query>> MessageQueries { get; set; }
		protected SortedList<Objects.Messages.MessageType, IList<System.Tuple<QueryType,string>>> Tuples { get; set; }
		#endregion

		public ParserSQL(ParserType parserType)
		{
			ParserType = parserType;
			MessageQueries = new SortedList<Objects.Messages.MessageType,IList<Query>>();
			Tuples = new SortedList<Objects.Messages.MessageType, IList<System.Tuple<QueryType, string>>>();
			// A virtual call from the constructor, so it reads the subclass overrides. SetQueries
			// uses SortedList.Add, which throws on a duplicate key, so a second call on the same
			// instance would fail.
			SetQueries();
		}

		#region Implementation of IParserSQL

		/// <summary>
		/// Returns an empty string when the message type has no entry. SetQueries puts a SELECT, an
		/// UPDATE and a VERIFY entry in every list, so a lookup by one of those three query types
		/// finds its entry.
		/// </summary>
		public virtual string GetQuery(Objects.Messages.MessageType messageType, QueryType queryType)
		{
			string value = string.Empty;
			if (MessageQueries.ContainsKey(messageType)) {
				var queries = MessageQueries[messageType];
				if (queries != null) {
					value = queries.Where(x => x.QueryType == queryType).FirstOrDefault().Value ?? string.Empty;
				}
			}

			return value;
		}

		/// <summary>
		/// Flattens all lists in the sorted order of the message-type keys, keeps the entries of
		/// the requested query type and drops empty texts. For ComtrexSQL, VERIFY yields one
		/// statement (the transaction reset) and SELECT yields three. Each call builds a new list.
		/// </summary>
		public virtual List<string> GetVerify(QueryType queryType)
		{
			var queries = new List<string>();
			if (MessageQueries != null) {
				var queriesSorted = MessageQueries.SelectMany(x => x.Value).ToList();
				if (queriesSorted != null) {
					queries = queriesSorted.Where(x => x.QueryType == queryType).Select(x => x.Value).Where(x => x != string.Empty).ToList();
				}
			}

			return queries;
		}

		/// <summary>
		/// ISqlRepository's name for GetVerify.
		/// </summary>
		public IList<string> GetQueries(QueryType queryType)
		{
			return GetVerify(queryType);
		}

		/// <summary>
		/// Builds each message type's three entries in one scratch list, stores a ToList copy, then
		/// clears the scratch list for the next type.
		/// </summary>
		public virtual void SetQueries()
		{
			var queries = new List<Query>() {
				new Query() { QueryType = QueryType.SELECT, Value = this.ActionSelect },
				new Query() { QueryType = QueryType.UPDATE, Value = this.ActionUpdate },
				new Query() { QueryType = QueryType.VERIFY, Value = this.ActionVerify }
			};
			// The copy matters: storing the scratch list itself would leave every key sharing one
			// list, which the final Clear empties.
			MessageQueries.Add(Objects.Messages.MessageType.ACTION, queries.ToList());
			queries.Clear();
			queries.Add(new Query() { QueryType = QueryType.SELECT, Value = this.CashOperationSelect });
			queries.Add(new Query() { QueryType = QueryType.UPDATE, Value = this.CashOperationUpdate });
			queries.Add(new Query() { QueryType = QueryType.VERIFY, Value = this.CashOperationVerify });
			MessageQueries.Add(Objects.Messages.MessageType.CASH_OPERATION, queries.ToList());
			queries.Clear();
			queries.Add(new Query() { QueryType = QueryType.SELECT, Value = this.DataSelect });
			queries.Add(new Query() { QueryType = QueryType.UPDATE, Value = this.DataUpdate });
			queries.Add(new Query() { QueryType = QueryType.VERIFY, Value = this.DataVerify });
			MessageQueries.Add(Objects.Messages.MessageType.DATA, queries.ToList());
			queries.Clear();
			queries.Add(new Query() { QueryType = QueryType.SELECT, Value = this.ReportSelect });
			queries.Add(new Query() { QueryType = QueryType.UPDATE, Value = this.ReportUpdate });
			queries.Add(new Query() { QueryType = QueryType.VERIFY, Value = this.ReportVerify });
			MessageQueries.Add(Objects.Messages.MessageType.REPORT, queries.ToList());
			queries.Clear();
			queries.Add(new Query() { QueryType = QueryType.SELECT, Value = this.TimeClockSelect });
			queries.Add(new Query() { QueryType = QueryType.UPDATE, Value = this.TimeClockUpdate });
			queries.Add(new Query() { QueryType = QueryType.VERIFY, Value = this.TimeClockVerify });
			MessageQueries.Add(Objects.Messages.MessageType.TIME_CLOCK, queries.ToList());
			queries.Clear();
			queries.Add(new Query() { QueryType = QueryType.SELECT, Value = this.TransactionSelect });
			queries.Add(new Query() { QueryType = QueryType.UPDATE, Value = this.TransactionUpdate });
			queries.Add(new Query() { QueryType = QueryType.VERIFY, Value = this.TransactionVerify });
			MessageQueries.Add(Objects.Messages.MessageType.TRANSACTION, queries.ToList());
			queries.Clear();
			queries.Add(new Query() { QueryType = QueryType.SELECT, Value = this.UnknownSelect });
			queries.Add(new Query() { QueryType = QueryType.UPDATE, Value = this.UnknownUpdate });
			queries.Add(new Query() { QueryType = QueryType.VERIFY, Value = this.UnknownVerify });
			MessageQueries.Add(Objects.Messages.MessageType.UNKNOWN, queries.ToList());
			queries.Clear();
		}

		#endregion
	}
}
