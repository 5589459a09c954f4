/*
 * Supplies SQL Server text for the SoftPOS inbound tables for cash operations, time clocks and
 * transactions. A Select claims unclaimed rows for @ProcessID at Status 0, an Update writes final
 * statuses from the @Messages table, and TransactionVerify releases claimed transactions still at
 * Status 0. Each row moves from ProcessID NULL, to claimed at Status 0, to the status the Update
 * writes.
 */
namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    using Objects.Parsers;

    internal class SoftPOSSQL : ParserSQL
    {
        public SoftPOSSQL( ParserType parserType ) : base( parserType )
        {
            ParserType = parserType;
        }
        protected override string CashOperationSelect => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SoftPOS_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[SoftPOS_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SoftPOSCashOperationID] AS [ID]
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

        /// <summary>
        /// Copies each message's Status onto the row with the matching SoftPOSCashOperationID.
        /// Unmatched rows keep their values.
        /// </summary>
        protected override string CashOperationUpdate => @"UPDATE
	[IN].[SoftPOS_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[SoftPOS_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SoftPOSCashOperationID];
";

        /// <summary>
        /// Uses the same claim pattern on time clock rows, with MessageType 16.
        /// </summary>
        protected override string TimeClockSelect => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SoftPOS_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[SoftPOS_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SoftPOSTimeClockID] AS [ID]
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

        /// <summary>
        /// Applies per-message statuses to time clock rows matched on SoftPOSTimeClockID.
        /// </summary>
        protected override string TimeClockUpdate => @"UPDATE
	[IN].[SoftPOS_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[SoftPOS_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SoftPOSTimeClockID];
";

        /// <summary>
        /// Uses the same claim pattern on transaction rows, with MessageType 1.
        /// </summary>
        protected override string TransactionSelect => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SoftPOS_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[SoftPOS_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SoftPOSTransactionID] AS [ID]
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

        /// <summary>
        /// Applies per-message statuses to transaction rows matched on SoftPOSTransactionID.
        /// </summary>
        protected override string TransactionUpdate => @"UPDATE
	[IN].[SoftPOS_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[SoftPOS_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SoftPOSTransactionID];
";

        /// <summary>
        /// Resets ProcessID and Status to NULL on every claimed transaction still at Status 0,
        /// whichever process claimed it, so TransactionSelect picks it up again.
        /// </summary>
        protected override string TransactionVerify => @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[SoftPOS_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[SoftPOS_Transactions]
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
