/*
 * Supplies SQL Server text for the Sicom inbound tables: actions, cash operations, time clocks and
 * transactions. Each has a Select that claims rows for @ProcessID and an Update that writes back
 * statuses from the @Messages table, and actions and transactions also have a Verify that returns
 * rows still at Status 0 to the unclaimed state. The action queries differ from the rest: besides
 * unclaimed rows they re-claim rows at Status 5, and they report IsNew from the row's earlier
 * status instead of always 1. The strings are joined with explicit newlines, which also end the
 * SQL line comments inside ActionSelect.
 */
namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    using Objects.Parsers;

    internal class SicomSQL : ParserSQL
    {
        public SicomSQL( ParserType parserType ) : base( parserType )
        {
            ParserType = parserType;
        }

        protected override string ActionSelect => "\n"
            + "IF EXISTS( SELECT TOP 1 1\n"
            + "FROM [IN].[Sicom_Actions]\n"
            + "WHERE [SicomActionID] IN\n"
            + "    (\n"
            + "        SELECT TOP( @Rows )\n"
            + "	        [SicomActionID]\n"
            + "        FROM\n"
            + "            [IN].[Sicom_Actions]\n"
            + "        WHERE\n"
            + "	        [ProcessID] IS NULL\n"
            + "        UNION ALL\n"
            + "        SELECT TOP( @Rows )\n"
            + "	        [SicomActionID]\n"
            + "        FROM\n"
            + "            [IN].[Sicom_Actions]\n"
            + "        WHERE\n"
            + "	        [ProcessID] IS NOT NULL\n"
            + "	        AND\n"
            + "	        [Status] = 5 -- WAITING STATUS)\n"
            + "    )\n"
            + ")\n"
            + "BEGIN\n"
            + "UPDATE\n"
            + "	[IN].[Sicom_Actions]\n"
            + "SET\n"
            + "	[ProcessID] = @ProcessID\n"
            + "	, [Status] = 0\n"
            + "OUTPUT\n"
            + "    [DELETED].[SicomActionID] AS [ID]\n"
            + "    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]\n"
            + "    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]\n"
            + "	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]\n"
            + "    , ISNULL( [DELETED].[Number], '' ) AS [Number]\n"
            + "	, ISNULL( [DELETED].[Body], '' ) AS [Body]\n"
            + "    , [DELETED].[CreatedOn] AS [UtcTime]\n"
            + "    , 2 AS [MessageType]\n"
            + "    , CAST( (\n"
            + "        CASE\n"
            + "	        WHEN [DELETED].[Status] IS NULL THEN 1\n"
            + "	        ELSE 0\n"
            + "        END\n"
            + "    ) AS bit ) AS [IsNew]\n"
            + "WHERE\n"
            + "    [SicomActionID] IN\n"
            + "    (\n"
            + "        SELECT TOP( @Rows )\n"
            + "	        [SicomActionID]\n"
            + "        FROM\n"
            + "            [IN].[Sicom_Actions]\n"
            + "        WHERE\n"
            + "	        [ProcessID] IS NULL\n"
            + "        UNION ALL\n"
            + "        SELECT TOP( @Rows )\n"
            + "	        [SicomActionID]\n"
            + "        FROM\n"
            + "            [IN].[Sicom_Actions]\n"
            + "        WHERE\n"
            + "	        [ProcessID] IS NOT NULL\n"
            + "	        AND\n"
            + "	        [Status] = 5 -- WAITING STATUS\n"
            + "    )\n"
            + "END";

        /// <summary>
        /// Writes each message's Status onto the action with the same SicomActionID, with
        /// ModifiedBy and ModifiedOn. Writing 5 here makes the row a candidate for ActionSelect
        /// again. Any other non-zero status leaves it untouched by both ActionSelect and
        /// ActionVerify.
        /// </summary>
        protected override string ActionUpdate => ""
            + "UPDATE\n"
            + "	[IN].[Sicom_Actions]\n"
            + "SET\n"
            + "	[Status] = [M].[Status]\n"
            + "	, [ModifiedBy] = @ProcessID\n"
            + "	, [ModifiedOn] = GETUTCDATE()\n"
            + "FROM\n"
            + "	[IN].[Sicom_Actions] AS [A] WITH(nolock)\n"
            + "		INNER JOIN\n"
            + "			@Messages AS [M]\n"
            + "				ON [M].[ID] = [A].[SicomActionID];";

        /// <summary>
        /// Clears ProcessID and Status on every action row still at Status 0 after a claim,
        /// whichever process holds it. ActionSelect then treats it as unclaimed and reports it with
        /// IsNew 1 again.
        /// </summary>
        protected override string ActionVerify => ""
            + "IF EXISTS\n"
            + "(\n"
            + "	SELECT 1\n"
            + "	FROM\n"
            + "		[IN].[Sicom_Actions] WITH(nolock)\n"
            + "	WHERE\n"
            + "		[ProcessID] IS NOT NULL\n"
            + "		AND\n"
            + "		[Status] = 0\n"
            + ")\n"
            + "BEGIN\n"
            + "	UPDATE\n"
            + "		[IN].[Sicom_Actions]\n"
            + "	SET\n"
            + "		[ProcessID] = NULL\n"
            + "        , [Status] = NULL\n"
            + "        , [ModifiedBy] = @ProcessID\n"
            + "        , [ModifiedOn] = GETUTCDATE()\n"
            + "	WHERE\n"
            + "		[ProcessID] IS NOT NULL\n"
            + "		AND\n"
            + "		[Status] = 0\n"
            + "END;";
        protected override string CashOperationSelect => ""
            + "\nIF EXISTS( SELECT TOP 1 1\n"
            + "FROM [IN].[Sicom_CashOperations]\n"
            + "WHERE [ProcessID] IS NULL)\n"
            + "BEGIN\n"
            + "UPDATE TOP( @Rows )\n"
            + "	[IN].[Sicom_CashOperations]\n"
            + "SET\n"
            + "	[ProcessID] = @ProcessID\n"
            + "	, [Status] = 0\n"
            + "OUTPUT\n"
            + "    [DELETED].[SicomCashOperationID] AS [ID]\n"
            + "    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]\n"
            + "    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]\n"
            + "	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]\n"
            + "    , ISNULL( [DELETED].[Number], '' ) AS [Number]\n"
            + "	, ISNULL( [DELETED].[Body], '' ) AS [Body]\n"
            + "	, [DELETED].[CreatedOn] AS [UtcTime]\n"
            + "    , CAST( 1 AS bit ) AS [IsNew]\n"
            + "    , 4 AS [MessageType]\n"
            + "WHERE\n"
            + "    [ProcessID] IS NULL\n"
            + "END";

        /// <summary>
        /// Applies each message's Status to the cash operation with the matching
        /// SicomCashOperationID. Rows with no matching ID are not touched.
        /// </summary>
        protected override string CashOperationUpdate => ""
            + "UPDATE\n"
            + "	[IN].[Sicom_CashOperations]\n"
            + "SET\n"
            + "	[Status] = [M].[Status]\n"
            + "	, [ModifiedBy] = @ProcessID\n"
            + "	, [ModifiedOn] = GETUTCDATE()\n"
            + "FROM\n"
            + "	[IN].[Sicom_CashOperations] AS [T] WITH(nolock)\n"
            + "		INNER JOIN\n"
            + "			@Messages AS [M]\n"
            + "				ON [M].[ID] = [T].[SicomCashOperationID];\n";

        /// <summary>
        /// Uses the same claim pattern on time clock rows, tagged MessageType 16.
        /// </summary>
        protected override string TimeClockSelect => ""
            + "\nIF EXISTS( SELECT TOP 1 1\n"
            + "FROM [IN].[Sicom_TimeClocks]\n"
            + "WHERE [ProcessID] IS NULL)\n"
            + "BEGIN\n"
            + "UPDATE TOP( @Rows )\n"
            + "	[IN].[Sicom_TimeClocks]\n"
            + "SET\n"
            + "	[ProcessID] = @ProcessID\n"
            + "	, [Status] = 0\n"
            + "OUTPUT\n"
            + "    [DELETED].[SicomTimeClockID] AS [ID]\n"
            + "    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]\n"
            + "    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]\n"
            + "	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]\n"
            + "    , ISNULL( [DELETED].[Number], '' ) AS [Number]\n"
            + "	, ISNULL( [DELETED].[Body], '' ) AS [Body]\n"
            + "	, [DELETED].[CreatedOn] AS [UtcTime]\n"
            + "    , CAST( 1 AS bit ) AS [IsNew]\n"
            + "    , 16 AS [MessageType]\n"
            + "WHERE\n"
            + "    [ProcessID] IS NULL\n"
            + "END";

        /// <summary>
        /// Applies per-message statuses to time clock rows matched on SicomTimeClockID. The leading
        /// newline does not change the statement.
        /// </summary>
        protected override string TimeClockUpdate => ""
            + "\nUPDATE\n"
            + "	[IN].[Sicom_TimeClocks]\n"
            + "SET\n"
            + "	[Status] = [M].[Status]\n"
            + "	, [ModifiedBy] = @ProcessID\n"
            + "	, [ModifiedOn] = GETUTCDATE()\n"
            + "FROM\n"
            + "	[IN].[Sicom_TimeClocks] AS [T] WITH(nolock)\n"
            + "		INNER JOIN\n"
            + "			@Messages AS [M]\n"
            + "				ON [M].[ID] = [T].[SicomTimeClockID];\n";

        /// <summary>
        /// Uses the same claim pattern on transaction rows, tagged MessageType 1.
        /// </summary>
        protected override string TransactionSelect => ""
            + "\nIF EXISTS( SELECT TOP 1 1\n"
            + "FROM [IN].[Sicom_Transactions]\n"
            + "WHERE [ProcessID] IS NULL)\n"
            + "BEGIN\n"
            + "UPDATE TOP( @Rows )\n"
            + "	[IN].[Sicom_Transactions]\n"
            + "SET\n"
            + "	[ProcessID] = @ProcessID\n"
            + "	, [Status] = 0\n"
            + "OUTPUT\n"
            + "    [DELETED].[SicomTransactionID] AS [ID]\n"
            + "    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]\n"
            + "    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]\n"
            + "	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]\n"
            + "    , ISNULL( [DELETED].[Number], '' ) AS [Number]\n"
            + "	, ISNULL( [DELETED].[Body], '' ) AS [Body]\n"
            + "	, [DELETED].[CreatedOn] AS [UtcTime]\n"
            + "    , CAST( 1 AS bit ) AS [IsNew]\n"
            + "    , 1 AS [MessageType]\n"
            + "WHERE\n"
            + "    [ProcessID] IS NULL\n"
            + "END";

        protected override string TransactionUpdate => ""
            + "UPDATE\n"
            + "	[IN].[Sicom_Transactions]\n"
            + "SET\n"
            + "	[Status] = [M].[Status]\n"
            + "	, [ModifiedBy] = @ProcessID\n"
            + "	, [ModifiedOn] = GETUTCDATE()\n"
            + "FROM\n"
            + "	[IN].[Sicom_Transactions] AS [T] WITH(nolock)\n"
            + "		INNER JOIN\n"
            + "			@Messages AS [M]\n"
            + "				ON [M].[ID] = [T].[SicomTransactionID];\n";

        protected override string TransactionVerify => ""
            + "IF EXISTS\n"
            + "(\n"
            + "	SELECT 1\n"
            + "	FROM\n"
            + "		[IN].[Sicom_Transactions] WITH(nolock)\n"
            + "	WHERE\n"
            + "		[ProcessID] IS NOT NULL\n"
            + "		AND\n"
            + "		[Status] = 0\n"
            + ")\n"
            + "BEGIN\n"
            + "	UPDATE\n"
            + "		[IN].[Sicom_Transactions]\n"
            + "	SET\n"
            + "		[ProcessID] = NULL\n"
            + "        , [Status] = NULL\n"
            + "        , [ModifiedBy] = @ProcessID\n"
            + "        , [ModifiedOn] = GETUTCDATE()\n"
            + "	WHERE\n"
            + "		[ProcessID] IS NOT NULL\n"
            + "		AND\n"
            + "		[Status] = 0\n"
            + "END;";
    }
}
