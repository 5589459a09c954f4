using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
	internal class RadiantDTTDTTSQL : ParserSQL
	{
		public RadiantDTTDTTSQL(ParserType parserType) : base(parserType)
		{
			// Stores the parser type on the instance besides passing it to the base constructor.
			ParserType = parserType;
		}

		#region SELECT queries

		protected override string CashOperationSelect
		{
			get
			{
				return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[RadiantDTT_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[RadiantDTT_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[RadiantDTTCashOperationID] AS [ID]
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
			}
		}
		#endregion
		#region UPDATE Queries

		protected override string CashOperationUpdate
		{
			get
			{
				return @"UPDATE
	[IN].[RadiantDTT_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[RadiantDTT_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[RadiantDTTCashOperationID];
";
			}
		}

		#endregion

		#region VERIFY Queries
		protected override string CashOperationVerify
		{
			get
			{
				return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[RadiantDTT_CashOperations] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[RadiantDTT_CashOperations]
	SET
		[ProcessID] = NULL
        , [Status] = NULL
        , [ModifiedBy] = @ProcessID
        , [ModifiedOn] = GETUTCDATE()
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
END;";
			}
		}

		#endregion
		#region SELECT queries

		protected override string TransactionSelect
		{
			get
			{
				return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[RadiantDTT_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[RadiantDTT_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[RadiantDTTTransactionID] AS [ID]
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
			}
		}

		/// <summary>
		/// Same claim pattern as the transaction select, tagged with MessageType 16.
		/// </summary>
		protected override string TimeClockSelect
		{ //Time and Attendance Messages
			get
			{
				return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[RadiantDTT_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[RadiantDTT_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[RadiantDTTTimeClockID] AS [ID]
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
			}
		}
		#endregion

		#region UPDATE Queries

		protected override string TimeClockUpdate
		{ //Time and Attendance Messages
			get
			{
				return @"UPDATE
	[IN].[RadiantDTT_TimeCLocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[RadiantDTT_TimeCLocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[RadiantDTTTimeClockID];
";
			}
		}

		protected override string TransactionUpdate
		{
			get
			{
				return @"UPDATE
	[IN].[RadiantDTT_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[RadiantDTT_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[RadiantDTTTransactionID];
";
			}
		}
		#endregion

		#region VERIFY Queries


		/// <summary>
		/// Runs the reset only when the IF EXISTS finds a claimed row at Status 0; otherwise the
		/// batch does nothing.
		/// </summary>
		protected override string TimeClockVerify
		{ //Time and Attendance Messages
			get
			{
				return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[RadiantDTT_TimeClocks] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[RadiantDTT_TimeClocks]
	SET
		[ProcessID] = NULL
        , [Status] = NULL
        , [ModifiedBy] = @ProcessID
        , [ModifiedOn] = GETUTCDATE()
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
END;";
			}
		}

		/// <summary>
		/// Rows whose write-back left a nonzero Status keep their ProcessID and are not selected
		/// again.
		/// </summary>
		protected override string TransactionVerify
		{
			get
			{
				return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[RadiantDTT_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[RadiantDTT_Transactions]
	SET
		[ProcessID] = NULL
        , [Status] = NULL
        , [ModifiedBy] = @ProcessID
        , [ModifiedOn] = GETUTCDATE()
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
END;";
			}
		}
		#endregion
	}
}
