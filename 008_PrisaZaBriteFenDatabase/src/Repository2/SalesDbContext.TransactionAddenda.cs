/*
 * Saves batches of transaction addenda and resets transactions to a new type.
 * WriteTransactionAddenda sorts a batch by which of each addendum's parts are non-null. For most
 * parts it calls a delete for those transactions and then writes the new rows. A single table
 * assignment is updated in place, and receipts are only written. UpdateTransactionsTypes sets the
 * new type per business day, removes each transaction's child rows and marks existing receipt
 * bodies with a header. Each SQL statement here opens its own SqlConnection and runs through
 * queryExecutor.ExecuteOver.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Tables;
using PrisaZa.BriteFen.Objects.Taxes;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Database.Repository2
{
	public partial class SalesDbContext : DbContext
	{
		/// <summary>
		/// A null part means that part is left alone. A non-null but empty collection still runs
		/// that part's delete and adds nothing to the write, so it clears what was there. The
		/// method has no false path: it returns true once every step has run.
		/// </summary>
		public bool WriteTransactionAddenda(IEnumerable<TransactionAddendum> transactionAddenda)
		{
			// The singular Table is written by updating the TableID column of Transactions, not by
			// deleting and reinserting rows.
			var tables = transactionAddenda.Where(a => a.Table != null).AsList();
			if (tables.Any()) UpdateTransactionTables(tables);

			// Only addenda with a Tables collection reach the delete, so transactions whose Tables
			// is null keep their stored table rows.
			var tTables = transactionAddenda.Where(a => a.Tables != null).AsList();
			if (tTables.Any())
			{
				DeleteTransactionsTables(tTables);
				WriteTransactionTables(tTables.SelectMany(t => t.Tables).AsList());
			}

			var products = transactionAddenda.Where(a => a.Products != null).AsList();
			if (products.Any())
			{
				DeleteTransactionsProducts(products);
				// SelectMany merges every addendum's products into one sequence before Flatten is
				// applied with each product's own Products selector, and the result is written in
				// a single call.
				WriteTransactionProducts(products.SelectMany(p => p.Products).Flatten(p => p.Products).AsList());
			}

			var discounts = transactionAddenda.Where(a => a.Discounts != null).AsList();
			if (discounts.Any())
			{
				DeleteTransactionsDiscounts(discounts);
				WriteTransactionDiscounts(discounts.SelectMany(t => t.Discounts).AsList());
			}

			var taxes = transactionAddenda.Where(a => a.Taxes != null).AsList();
			if (taxes.Any())
			{
				DeleteTransactionsTaxes(taxes);
				WriteTransactionTaxes(taxes.SelectMany(t => t.Taxes).AsList());
			}

			var payments = transactionAddenda.Where(a => a.Payments != null).AsList();
			if (payments.Any())
			{
				DeleteTransactionsPayments(payments);
				WriteTransactionPayments(payments.SelectMany(t => t.Payments).AsList());
			}

			var deletedProducts = transactionAddenda.Where(t => t.DeletedProducts != null).AsList();
			if (deletedProducts.Any())
			{
				DeleteTransactionsDeletedProducts(deletedProducts);
				// Deleted products are wrappers, so their Item is taken first and then flattened
				// the same way as the live products above.
				WriteTransactionDeletedProducts(deletedProducts
					.SelectMany(t => t.DeletedProducts)
					.Select(p => p.Item)
					.Flatten(p => p.Products)
					.AsList());
			}

			var deletedDiscounts = transactionAddenda.Where(t => t.DeletedDiscounts != null).AsList();
			if (deletedDiscounts.Any())
			{
				DeleteTransactionsDeletedDiscounts(deletedDiscounts);
				// Only each entry's DiscountItem reaches the writer; the wrapper itself is not
				// saved.
				WriteTransactionDeletedDiscounts(deletedDiscounts
				.SelectMany(t => t.DeletedDiscounts)
				.Select(p => p.DiscountItem)
				.AsList());
			}

			var deletedPayments = transactionAddenda.Where(t => t.DeletedPayments != null).AsList();
			if (deletedPayments.Any())
			{
				DeleteTransactionsDeletedPayments(deletedPayments);
				// As with discounts, only each entry's PaymentItem is passed on for writing.
				WriteTransactionDeletedPayments(deletedPayments
					.SelectMany(t => t.DeletedPayments)
					.Select(p => p.PaymentItem)
					.AsList());
			}

			// Unlike the other parts, receipts get no delete step, and only the Receipt objects
			// are passed on, not their addenda.
			var receipts = transactionAddenda.Where(a => a.Receipt != null).Select(a => a.Receipt).AsList();
			if (receipts.Any())
			{
				WriteTransactionReceipts(receipts);
			}

			// Runs last, on the whole batch, including addenda whose parts are all null, so it
			// sees the data after every write above.
			QualifyTransactionsToProcess(transactionAddenda);

			return true;
		}

		/// <summary>
		/// Grouping by BusinessDayKey gives one round of eight statements per business day. For
		/// example, the pairs (5,7), (6,7) and (9,8) make two rounds: key 7 with IDs 5 and 6, then
		/// key 8 with ID 9. Any exception is logged and swallowed, so the caller gets no signal.
		/// Groups finished before the failure keep their changes, and later groups are not run.
		/// </summary>
		public void UpdateTransactionsTypes(IEnumerable<(long ID, int BusinessDayKey)> idsAndBusinessDayKeys, TransactionType transactionType)
		{
			try
			{
				foreach (var bdkGroup in idsAndBusinessDayKeys.GroupBy(x => x.BusinessDayKey))
				{
					using (var cn = new SqlConnection(ConnectionString))
					{
						// The @Transactions parameter is built from ProcessID, the group and the
						// new type. ModifiedOn is stamped by the server in UTC rather than by the
						// client clock.
						queryExecutor.ExecuteOver(cn, connection => connection.Execute(
							"\n" +
							"            UPDATE [Transaction].[Transactions]\n" +
							"            SET\n" +
							"\t            [TypeID] = @TypeID\n" +
							"\t            , [ModifiedBy] = @ProcessID\n" +
							"\t            , [ModifiedOn] = GETUTCDATE()\n" +
							"            FROM \n" +
							"                [Transaction].[Transactions] AS [T] WITH(nolock)\n" +
							"            INNER JOIN\n" +
							"\t\t\t    @Transactions AS [X]\n" +
							"                ON [X].[BusinessDayKey] = [T].[BusinessDayKey]\n" +
							"\t\t        AND [X].[ID] = [T].[TransactionID];",
							SqlParameterFactory.UpdateTransactionsTypes(
								ProcessID,
								bdkGroup,
								transactionType)));
					}

					// This delete and the five after it all take the same @Keys parameter. Each
					// removes the child rows whose BusinessDayKey and TransactionID match an entry
					// of the current group.
					using (var cn = new SqlConnection(ConnectionString))
					{
						queryExecutor.ExecuteOver(cn, connection => connection.Execute(
							"DELETE FROM\n" +
							"    [Transaction].[TransactionActions]\n" +
							"FROM\n" +
							"    [Transaction].[TransactionActions] AS [A] WITH(nolock)\n" +
							"        INNER JOIN \n" +
							"            @Keys AS [X]\n" +
							"                ON\n" +
							"                    [A].[BusinessDayKey] = [X].[BusinessDayKey]\n" +
							"                    AND\n" +
							"                    [A].[TransactionID] = [X].[ID];",
							SqlParameterFactory.BusinessDayKeyAndId(
								ProcessID,
								bdkGroup)));
					}

					using (var cn = new SqlConnection(ConnectionString))
					{
						queryExecutor.ExecuteOver(cn, connection => connection.Execute(
							"DELETE FROM\n" +
							"    [Transaction].[TransactionDiscounts]\n" +
							"FROM\n" +
							"    [Transaction].[TransactionDiscounts] AS [D] WITH(nolock)\n" +
							"        INNER JOIN \n" +
							"            @Keys AS [X]\n" +
							"                ON\n" +
							"                    [D].[BusinessDayKey] = [X].[BusinessDayKey]\n" +
							"                    AND\n" +
							"                    [D].[TransactionID] = [X].[ID];",
							SqlParameterFactory.BusinessDayKeyAndId(
								ProcessID,
								bdkGroup)));
					}

					using (var cn = new SqlConnection(ConnectionString))
					{
						queryExecutor.ExecuteOver(cn, connection => connection.Execute(
							"DELETE FROM\n" +
							"    [Transaction].[TransactionProducts]\n" +
							"FROM\n" +
							"    [Transaction].[TransactionProducts] AS [P] WITH(nolock)\n" +
							"        INNER JOIN \n" +
							"            @Keys AS [X]\n" +
							"                ON\n" +
							"                    [P].[BusinessDayKey] = [X].[BusinessDayKey]\n" +
							"                    AND\n" +
							"                    [P].[TransactionID] = [X].[ID];",
							SqlParameterFactory.BusinessDayKeyAndId(
								ProcessID,
								bdkGroup)));
					}

					using (var cn = new SqlConnection(ConnectionString))
					{
						queryExecutor.ExecuteOver(cn, connection => connection.Execute(
							"DELETE FROM\n" +
							"    [Transaction].[TransactionPayments]\n" +
							"FROM\n" +
							"    [Transaction].[TransactionPayments] AS [P] WITH(nolock)\n" +
							"        INNER JOIN \n" +
							"            @Keys AS [X]\n" +
							"                ON\n" +
							"                    [P].[BusinessDayKey] = [X].[BusinessDayKey]\n" +
							"                    AND\n" +
							"                    [P].[TransactionID] = [X].[ID];",
							SqlParameterFactory.BusinessDayKeyAndId(
								ProcessID,
								bdkGroup)));
					}

					using (var cn = new SqlConnection(ConnectionString))
					{
						queryExecutor.ExecuteOver(cn, connection => connection.Execute(
							"DELETE FROM\n" +
							"    [Transaction].[TransactionTaxes]\n" +
							"FROM\n" +
							"    [Transaction].[TransactionTaxes] AS [T] WITH(nolock)\n" +
							"        INNER JOIN \n" +
							"            @Keys AS [X]\n" +
							"                ON\n" +
							"                    [T].[BusinessDayKey] = [X].[BusinessDayKey]\n" +
							"                    AND\n" +
							"                    [T].[TransactionID] = [X].[ID];",
							SqlParameterFactory.BusinessDayKeyAndId(
								ProcessID,
								bdkGroup)));
					}

					using (var cn = new SqlConnection(ConnectionString))
					{
						queryExecutor.ExecuteOver(cn, connection => connection.Execute(
							"DELETE TT\n" +
							"    FROM \n" +
							"        [Transaction].[TransactionTables] TT WITH(NOLOCK)\n" +
							"            INNER JOIN \n" +
							"                @Keys X \n" +
							"                    ON \n" +
							"                        TT.BusinessDayKey = X.BusinessDayKey \n" +
							"                        AND \n" +
							"                        TT.TransactionID = X.ID",
							SqlParameterFactory.BusinessDayKeyAndId(
								ProcessID,
								bdkGroup)));
					}

					// Receipts are kept, not deleted. When any receipt matches, its body gets the
					// INITIAL header line and a CRLF in front. Running this again for the same
					// transaction adds another header each time.
					using (var cn = new SqlConnection(ConnectionString))
					{
						queryExecutor.ExecuteOver(cn, connection => connection.Execute(
							"IF EXISTS\n" +
							"(\n" +
							"\tSELECT 1\n" +
							"\tFROM\n" +
							"\t\t[Transaction].[TransactionReceipts] AS [TR] WITH(nolock)\n" +
							"\t\t\tINNER JOIN \n" +
							"\t\t\t\t@Keys AS [X]\n" +
							"\t\t\t\t\tON\n" +
							"\t\t\t\t\t\t[TR].[BusinessDayKey] = [X].[BusinessDayKey]\n" +
							"\t\t\t\t\t\tAND\n" +
							"\t\t\t\t\t\t[TR].[TransactionID] = [X].[ID]\n" +
							")\n" +
							"BEGIN\n" +
							"    DECLARE @newLine nvarchar(10) = CHAR(13) + CHAR(10)\n" +
							"    , @headerLine nvarchar(100) = '---------------- INITIAL ---------------'\n" +
							"UPDATE [TR] \n" +
							"    SET [TR].[Body] = @headerLine + @newLine + [TR].[Body]\n" +
							"FROM [Transaction].[TransactionReceipts]  AS [TR] WITH(nolock)\n" +
							"        INNER JOIN \n" +
							"\t\t\t\t@Keys AS [X]\n" +
							"\t\t\t\t\tON\n" +
							"\t\t\t\t\t\t[TR].[BusinessDayKey] = [X].[BusinessDayKey]\n" +
							"\t\t\t\t\t\tAND\n" +
							"\t\t\t\t\t\t[TR].[TransactionID] = [X].[ID]\n" +
							"WHERE [TR].[TransactionID] = [X].[ID]\n" +
							"END;",
							SqlParameterFactory.BusinessDayKeyAndId(
								ProcessID,
								bdkGroup)));
					}
				}
			}
			catch (Exception ex)
			{
				// The message is fixed and does not say which business day group failed.
				LogError("Cannot update transaction type!", ex);
			}
		}

		#region private methods, functions

		/// <summary>
		/// Each tuple holds, in this order, the transaction ID, the business day key and the new
		/// table ID, and is sent as the [Parser].[TransactionTables] table-valued parameter. The
		/// SQL joins on BusinessDayKey and TransactionID and copies TableID into Transactions. The
		/// Select is lazy, so the projection only runs when the parameter is built.
		/// </summary>
		private void UpdateTransactionTables(List<TransactionAddendum> transactionsTableAddenda)
		{
			var input = transactionsTableAddenda
				.Select(t => (t.ID, t.BusinessDayKey, t.Table.ID));

			using (var cn = new SqlConnection(ConnectionString))
			{
				queryExecutor.ExecuteOver(cn, connection => connection.Execute(
					"UPDATE T\n" +
					"    SET T.TableID = X.TableID\n" +
					"    FROM [Transaction].[Transactions] T\n" +
					"    INNER JOIN @Tables X ON T.BusinessDayKey = X.BusinessDayKey AND T.TransactionID = X.TransactionID",
					new { Tables = this.AsTableValuedParameter(input, "[Parser].[TransactionTables]") }));
			}
		}

		#endregion
	}
}
