/*
 * Builds the NCR Silver SQL for two inbound queues, time clocks and transactions, each handled as
 * a claim, a status write-back and a reset. A select stamps up to @Rows unclaimed rows with
 * @ProcessID and Status 0 and returns them. The update copies per-row results from @Messages onto
 * those rows. The verify returns rows still at Status 0 to the unclaimed state. The ProcessID and
 * Status columns are the only state the three share, so results must be written back before verify
 * runs, or the claimed rows are released.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
	internal class NCRSilverSQL
		: ParserSQL
	{
		public NCRSilverSQL(ParserType parserType)
			: base(parserType)
		{
			ParserType = parserType;
		}

		#region SELECT queries
		protected override string TimeClockSelect
		{ //Time and Attendance Messages
			get { return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[NCRSilver_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[NCRSilver_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[NCRSilverTimeClockID] AS [ID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UtcTime]
    , CAST( 1 AS bit ) AS [IsNew]
    , 16 AS [MessageType]
WHERE
    [ProcessID] IS NULL
END"; }
		}

		/// <summary>
		/// Also returns INSERTED.Status, the value after the SET, which is 0 for every returned
		/// row.
		/// </summary>
		protected override string TransactionSelect
		{
			get { return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[NCRSilver_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[NCRSilver_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[NCRSilverTransactionID] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UtcTime]
    , [INSERTED].[Status] AS [Status]
    , CAST( 1 AS bit ) AS [IsNew]
    , 1 AS [MessageType]
WHERE
    [ProcessID] IS NULL
END"; }
		}
		#endregion

		#region UPDATE Queries

		protected override string TimeClockUpdate
		{ //Time and Attendance Messages
			get { return @"UPDATE
	[IN].[NCRSilver_TimeCLocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[NCRSilver_TimeCLocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[NCRSilverTimeClockID];
"; }
		}

		protected override string TransactionUpdate
		{
			get { return @"UPDATE
	[IN].[NCRSilver_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[NCRSilver_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[NCRSilverTransactionID];
"; }
		}
		#endregion

		#region VERIFY Queries

		protected override string TimeClockVerify
		{ //Time and Attendance Messages
			get { return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[NCRSilver_TimeClocks] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[NCRSilver_TimeClocks]
	SET
		[ProcessID] = NULL
        , [Status] = NULL
        , [ModifiedBy] = @ProcessID
        , [ModifiedOn] = GETUTCDATE()
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
END;"; }
		}

		protected override string TransactionVerify
		{
			get { return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[NCRSilver_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[NCRSilver_Transactions]
	SET
		[ProcessID] = NULL
        , [Status] = NULL
        , [ModifiedBy] = @ProcessID
        , [ModifiedOn] = GETUTCDATE()
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
END;"; }
		}
		#endregion
	}
}
