using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
	internal class Panasonic7900SQL
		: ParserSQL
	{
		public Panasonic7900SQL(ParserType parserType)
			: base(parserType)
		{
			// Keeps the parser type on this instance in addition to handing it to the base
			// constructor.
			ParserType = parserType;
		}

		#region SELECT queries

		/// <summary>
		/// The IF EXISTS guard skips the UPDATE when no row has ProcessID NULL, so an empty queue
		/// yields no result set at all rather than an empty one. Callers reading the result must
		/// allow for that.
		/// </summary>
		protected override string DataSelect
		{
			get
			{
				return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Panasonic7900_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Panasonic7900_Data]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[Panasonic7900DataID] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UtcTime]
    , CAST( 1 AS bit ) AS [IsNew]
    , 8 AS [MessageType]
WHERE
    [ProcessID] IS NULL
END";
			}
		}

		/// <summary>
		/// Returns the same column names and order as the other selects, with MessageType 16 on
		/// every row.
		/// </summary>
		protected override string TimeClockSelect
		{ //Time and Attendance Messages
			get
			{
				return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Panasonic7900_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Panasonic7900_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[Panasonic7900TimeClockID] AS [ID]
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

		protected override string TransactionSelect
		{
			get
			{
				return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Panasonic7900_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Panasonic7900_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[Panasonic7900TransactionID] AS [ID]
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
		/// Same shape as the other selects apart from the table, the ID column and a MessageType of
		/// 4.
		/// </summary>
		protected override string CashOperationSelect
		{
			get
			{
				return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Panasonic7900_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Panasonic7900_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[Panasonic7900CashOperationID] AS [ID]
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

		protected override string DataUpdate
		{
			get
			{
				return @"UPDATE
	[IN].[Panasonic7900_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Panasonic7900_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[Panasonic7900DataID];
";
			}
		}

		protected override string TimeClockUpdate
		{ //Time and Attendance Messages
			get
			{
				return @"UPDATE
	[IN].[Panasonic7900_TimeCLocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Panasonic7900_TimeCLocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[Panasonic7900TimeClockID];
";
			}
		}

		protected override string TransactionUpdate
		{
			get
			{
				return @"UPDATE
	[IN].[Panasonic7900_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Panasonic7900_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[Panasonic7900TransactionID];
";
			}
		}

		protected override string CashOperationUpdate
		{
			get
			{
				return @"UPDATE
	[IN].[Panasonic7900_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Panasonic7900_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[Panasonic7900CashOperationID];
";
			}
		}

		#endregion

		#region VERIFY Queries

		/// <summary>
		/// Sets ProcessID and Status back to NULL so the row matches the select's ProcessID IS NULL
		/// filter again. A row whose write-back set Status to 0 is released the same way as one
		/// that was never written back.
		/// </summary>
		protected override string DataVerify
		{
			get
			{
				return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Panasonic7900_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Panasonic7900_Data]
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

		protected override string TimeClockVerify
		{ //Time and Attendance Messages
			get
			{
				return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Panasonic7900_TimeClocks] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Panasonic7900_TimeClocks]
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

		protected override string TransactionVerify
		{
			get
			{
				return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Panasonic7900_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Panasonic7900_Transactions]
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

		protected override string CashOperationVerify
		{
			get
			{
				return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Panasonic7900_CashOperations] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Panasonic7900_CashOperations]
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
