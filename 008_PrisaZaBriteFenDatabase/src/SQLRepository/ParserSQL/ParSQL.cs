using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
	internal class ParSQL
			: ParserSQL
	{
		public ParSQL(ParserType parserType)
			: base(parserType)
		{
			// Keeps the parser type on this instance as well as passing it to the base
			// constructor.
			ParserType = parserType;
		}

		#region SELECT queries
		protected override string TimeClockSelect
		{ //Time and Attendance Messages
			get { return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[PAR_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[PAR_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[PARTimeClockID] AS [ID]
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
END"; }
		}
		protected override string TransactionSelect
		{
			get { return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[PAR_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[PAR_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[PARTransactionID] AS [ID]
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
END"; }
		}
		#endregion

		#region UPDATE Queries

		protected override string TimeClockUpdate
		{ //Time and Attendance Messages
			get { return @"UPDATE
	[IN].[PAR_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[PAR_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[PARTimeClockID];
"; }
		}

		protected override string TransactionUpdate
		{
			get { return @"UPDATE
	[IN].[PAR_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[PAR_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[PARTransactionID];
"; }
		}
		#endregion

		#region VERIFY Queries
		/// <summary>
		/// Clears ProcessID and Status on every claimed row still at 0, whichever process claimed
		/// it, so the transaction select can return it again.
		/// </summary>
		protected override string TransactionVerify
		{
			get
			{
				return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[PAR_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[PAR_Transactions]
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
