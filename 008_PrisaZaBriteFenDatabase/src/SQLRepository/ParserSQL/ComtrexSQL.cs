/*
 * Provides the SQL Server statements that move Comtrex register messages through three input
 * tables: cash operations, time clocks and transactions. Each Select statement claims a batch of
 * unclaimed rows for one process. Each Update statement writes back the statuses the process
 * reports. The transaction Verify statement releases claimed rows that were never finished. The
 * base constructor reads these overrides through SetQueries, so they become the Comtrex entries in
 * the per-message-type statement table.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL {
	internal class ComtrexSQL : ParserSQL {
		#region Constructor
		public ComtrexSQL(ParserType parserType) : base(parserType)
		{
			ParserType = parserType;
		}

		#endregion

		#region Methods
		protected override string CashOperationSelect => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Comtrex_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Comtrex_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ComtrexCashOperationID] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UtcTime]
    , CAST( 1 AS bit ) AS [IsNew]
    , 4 AS [MessageType]
WHERE
    [ProcessID] IS NULL
END";
		protected override string CashOperationUpdate => @"UPDATE
	[IN].[Comtrex_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Comtrex_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ComtrexCashOperationID];
";//CashOperation
		/// <summary>
		/// Same claim pattern as the cash operation select, with ComtrexTimeClock as the ID and
		/// MessageType 16.
		/// </summary>
		protected override string TimeClockSelect => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Comtrex_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Comtrex_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ComtrexTimeClock] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UtcTime]
    , CAST( 1 AS bit ) AS [IsNew]
    , 16 AS [MessageType]
WHERE
    [ProcessID] IS NULL
END";
		protected override string TimeClockUpdate => @"UPDATE
	[IN].[Comtrex_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Comtrex_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ComtrexTimeClock];
";//TimeClock
		/// <summary>
		/// Same claim pattern, with ComtrexTransaction as the ID and MessageType 1.
		/// </summary>
		protected override string TransactionSelect => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Comtrex_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Comtrex_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ComtrexTransaction] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UtcTime]
    , CAST( 1 AS bit ) AS [IsNew]
    , 1 AS [MessageType]
WHERE
    [ProcessID] IS NULL
END";
		protected override string TransactionUpdate => @"UPDATE
	[IN].[Comtrex_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Comtrex_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ComtrexTransaction];
";//Transaction
		protected override string TransactionVerify => @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Comtrex_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Comtrex_Transactions]
	SET
		[ProcessID] = NULL
        , [Status] = NULL
        , [ModifiedBy] = @ProcessID
        , [ModifiedOn] = GETUTCDATE()
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
END;";//Transaction

		#endregion
	}
}
