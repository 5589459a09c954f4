/*
 * Builds the SQL text that takes rows in the Speedline inbound tables through a claim, report and
 * reset cycle. Each Select claims up to @Rows rows whose ProcessID is null, stamping them with
 * @ProcessID and Status 0, and returns their contents. Each Update copies statuses from the
 * @Messages table parameter onto rows with matching IDs. Each Verify clears rows still at Status 0
 * so a later Select can claim them again. ProcessID and Status are the only state the three share.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    /// <summary>
    /// Supplies query text through overridden properties; none of these members open a connection
    /// or run SQL.
    /// </summary>
    internal class SpeedlineSQL
        : ParserSQL
    {
        /// <summary>
        /// Passes parserType to the base constructor and also sets ParserType to it in the body.
        /// </summary>
        public SpeedlineSQL( ParserType parserType ) : base( parserType ) => ParserType = parserType;

        // Protected Properties

        protected override string CashOperationSelect
        {
            get
            {
                // When no row is unclaimed, the IF EXISTS guard skips the UPDATE, so the batch
                // returns no result set at all. UPDATE TOP has no ORDER BY, so the claimed rows
                // follow no order: with @Rows = 50 and 120 unclaimed rows, some 50 get this
                // ProcessID and the other 70 wait for a later call. ISNULL turns null IDs into 0
                // and null text into an empty string.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Speedline_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Speedline_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SpeedlineCashOperationID] AS [ID]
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
                // Only rows whose ID is in @Messages change, and each takes the Status of its
                // matching message. The join uses ID alone, so a message also updates a row that a
                // different ProcessID claimed.
                return @"UPDATE
	[IN].[Speedline_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Speedline_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SpeedlineCashOperationID];
";
            }
        }

        protected override string DataSelect
        {
            get
            {
                // Uses the same claim pattern on the data table, keyed by SpeedlineDataID and
                // tagged with MessageType 8.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Speedline_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Speedline_Data]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
	[DELETED].[SpeedlineDataID] AS [ID]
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
                return @"UPDATE
	[IN].[Speedline_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Speedline_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SpeedlineDataID];
";
            }
        }

        protected override string DataVerify
        {
            get
            {
                // Releases every claimed row still at Status 0, whichever process claimed it, by
                // nulling ProcessID and Status. A row that DataUpdate never reached, or that it
                // set to 0, becomes unclaimed again. A row with any other Status stays claimed.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Speedline_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Speedline_Data]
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
                // Time-clock rows are tagged with MessageType 16 and keyed by
                // SpeedlineTimeClockID.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Speedline_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Speedline_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SpeedlineTimeClockID] AS [ID]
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
	[IN].[Speedline_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Speedline_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SpeedlineTimeClockID];
";
            }
        }

        protected override string TransactionSelect
        {
            get
            {
                // Returns MessageType 1. Every select returns the same columns in the same order,
                // so rows differ only by this tag and by the source of ID.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Speedline_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Speedline_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SpeedlineTransactionID] AS [ID]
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
                return @"UPDATE
	[IN].[Speedline_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Speedline_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SpeedlineTransactionID];
";
            }
        }

        protected override string TransactionVerify
        {
            get
            {
                // Applies the same reset as DataVerify to the transactions table.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Speedline_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Speedline_Transactions]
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
