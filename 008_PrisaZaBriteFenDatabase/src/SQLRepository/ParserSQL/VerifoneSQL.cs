/*
 * Holds the SQL text for the Verifone inbound tables, which are processed in batches. A Select
 * claims a batch: it sets ProcessID to the caller's @ProcessID and Status to 0 on up to @Rows free
 * rows, and outputs their columns with nulls replaced by defaults. An Update applies statuses from
 * @Messages by row ID. A Verify puts any row still claimed at Status 0 back into the free pool.
 * Each table's rows carry a fixed MessageType, so results from different tables can be told apart.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    /// <summary>
    /// Supplies only string overrides of ParserSQL, one per query, for the Verifone tables.
    /// </summary>
    internal class VerifoneSQL
        : ParserSQL
    {
        /// <summary>
        /// The body sets ParserType from the same argument that is passed to the base constructor.
        /// </summary>
        public VerifoneSQL( ParserType parserType ) : base( parserType ) => ParserType = parserType;

        // Protected Properties

        protected override string CashOperationSelect
        {
            get
            {
                // Skips the UPDATE, and returns no rows, when no row has a null ProcessID.
                // Otherwise it claims up to @Rows rows in no guaranteed order. A row whose
                // LocationID, ControllerID or DeviceID is null comes back with 0 in that column,
                // and a null Number or Body comes back as an empty string.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Verifone_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Verifone_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[VerifoneCashOperationID] AS [ID]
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

        protected override string CashOperationUpdate
        {
            get
            {
                // Each row whose VerifoneCashOperationID matches an ID in @Messages takes that
                // message's Status and records @ProcessID and the current UTC time. Other rows are
                // untouched.
                return @"UPDATE
	[IN].[Verifone_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Verifone_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[VerifoneCashOperationID];
";
            }
        }

        protected override string DataSelect
        {
            get
            {
                // Data rows use MessageType 8. CreatedOn is returned unchanged as UtcTime, and
                // IsNew is a constant 1 on every claimed row.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Verifone_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Verifone_Data]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
	[DELETED].[VerifoneDataID] AS [ID]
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

        protected override string DataUpdate
        {
            get
            {
                // If @Messages is empty, the join matches nothing and no data row changes.
                return @"UPDATE
	[IN].[Verifone_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Verifone_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[VerifoneDataID];
";
            }
        }

        protected override string DataVerify
        {
            get
            {
                // The EXISTS test and the UPDATE share one filter: rows with a ProcessID set and
                // Status still 0. Clearing both columns makes such a row match the DataSelect
                // condition again. For example, a row whose status was reported as 0 is returned
                // by the next DataSelect.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Verifone_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Verifone_Data]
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

        protected override string TimeClockSelect
        {
            get
            {
                // Returns time-clock rows with MessageType 16 and ID taken from
                // VerifoneTimeClockID.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Verifone_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Verifone_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[VerifoneTimeClockID] AS [ID]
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

        protected override string TimeClockUpdate
        {
            get
            {
                return @"UPDATE
	[IN].[Verifone_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Verifone_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[VerifoneTimeClockID];
";
            }
        }

        protected override string TransactionSelect
        {
            get
            {
                // Transaction rows use MessageType 1. The columns otherwise match the other
                // selects.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Verifone_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Verifone_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[VerifoneTransactionID] AS [ID]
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

        protected override string TransactionUpdate
        {
            get
            {
                // Matches on VerifoneTransactionID only, so an ID in @Messages updates its row
                // whatever ProcessID holds it.
                return @"UPDATE
	[IN].[Verifone_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Verifone_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[VerifoneTransactionID];
";
            }
        }

        protected override string TransactionVerify
        {
            get
            {
                // Releases stuck transaction rows in the same way as DataVerify, across all
                // processes.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Verifone_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Verifone_Transactions]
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
    }
}
