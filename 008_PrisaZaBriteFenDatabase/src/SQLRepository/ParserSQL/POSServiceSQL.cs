using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
	internal class POSServiceSQL : ParserSQL
	{
		public POSServiceSQL(ParserType parserType) : base(parserType)
		{
			ParserType = parserType;
		}

		#region SELECT queries
		/// <summary>
		/// DeviceID is always returned as bigint 0 because the query reads no device column from
		/// this table; LocationID falls back to bigint 0 when NULL.
		/// </summary>
		protected override string DataSelect
		{
			get
			{
				return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[POSService_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP (@Rows)
    [IN].[POSService_Data]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[POSServiceDataID] AS [ID]
    , ISNULL ([DELETED].[LocationID], CAST (0 AS bigint)) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
    , CAST (0 AS bigint) AS [DeviceID]
    , ISNULL ([DELETED].[Body], '') AS [Body]
    , ISNULL ([DELETED].[Number], '') AS [Number]
    , [DELETED].[CreatedOn] AS [UtcTime]
    , CAST (1 AS bit) AS [IsNew]
    , 8 AS [MessageType]
WHERE [ProcessID] IS NULL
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
	[IN].[POSService_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[POSService_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[POSServiceDataID];
";
			}
		}

		/// <summary>
		/// The time clock and transaction updates reuse DataUpdate, so their results are written to
		/// POSService_Data rows by ID.
		/// </summary>
		protected override string TimeClockUpdate
		{ //Time and Attendance Messages
			get
			{
				return DataUpdate;
			}
		}

		protected override string TransactionUpdate
		{
			get { return DataUpdate; }
		}
		#endregion

		#region VERIFY Queries

		protected override string DataVerify
		{
			get
			{
				return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[POSService_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[POSService_Data]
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
