/*
 * Builds the SQL for four inbound ProfiTrack tables: reports, transactions, time clocks and cash
 * operations. Each table gets the same three statements, all keyed by @ProcessID. The select
 * claims up to @Rows unclaimed rows and returns them, the update copies each row's status from the
 * @Messages table, and the verify frees rows still claimed at Status 0. A run claims rows with the
 * select and records outcomes with the update, and the verify puts any row whose status stayed 0
 * back in the unclaimed pool. The statements differ only in table name, key column and the
 * constant MessageType.
 */
namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    using PrisaZa.BriteFen.Objects.Parsers;

    internal class ProfiTrackSQL : ParserSQL
    {
        #region [ Constructors ]

        /// <summary>
        /// Passes the parser type to the base constructor, then sets ParserType to the same value.
        /// </summary>
        public ProfiTrackSQL( ParserType parserType ) : base( parserType )
        {
            this.ParserType = parserType;
        }

        #endregion [ Constructors ]

        #region [ Report Queries ]

        protected override string ReportSelect
        {
            get
            {
                // Because of the IF EXISTS guard, when no row has a null ProcessID no statement
                // runs, and the batch returns no result set rather than an empty one. Otherwise
                // UPDATE TOP takes up to @Rows unclaimed rows in no set order: with @Rows 50 and
                // 120 waiting, it stamps 50 and leaves 70 for later calls. OUTPUT reads DELETED,
                // the values before the update, turning null location, controller and device IDs
                // into 0 and null number and body into ''. CreatedOn goes out as UtcTime without a
                // default.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[ProfiTrack_Reports]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[ProfiTrack_Reports]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
	[DELETED].[ProfiTrackReportID] AS [ID]
	, ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
	, ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UtcTime]
	, CAST( 1 AS bit ) AS [IsNew]
	, 32 AS [MessageType]
WHERE
	[ProcessID] IS NULL
END";
            }
        }

        protected override string ReportUpdate
        {
            get
            {
                // Joins @Messages on its ID to ProfiTrackReportID, so only rows named in @Messages
                // change. Each gets that message's Status and is stamped with @ProcessID and the
                // current UTC time.
                return @"UPDATE
	[IN].[ProfiTrack_Reports]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[ProfiTrack_Reports] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ProfiTrackReportID];
";
            }
        }

        protected override string ReportVerify
        {
            get
            {
                // Clears ProcessID and Status on every row still claimed at Status 0, whichever
                // process claimed it. That puts the row back under the ProcessID IS NULL filter of
                // ReportSelect. Rows that ReportUpdate gave another status are left alone.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[ProfiTrack_Reports] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[ProfiTrack_Reports]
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

        #endregion [ Report Queries ]

        #region [ Transaction Queries ]

        protected override string TransactionSelect
        {
            get
            {
                // Claims transaction rows the same way as ReportSelect, but tags each returned row
                // with MessageType 1 instead of 32.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[ProfiTrack_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[ProfiTrack_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ProfiTrackTransactionID] AS [ID]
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
                // Writes back transaction statuses, matching @Messages IDs against
                // ProfiTrackTransactionID.
                return @"UPDATE
	[IN].[ProfiTrack_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[ProfiTrack_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ProfiTrackTransactionID];
";
            }
        }

        protected override string TransactionVerify
        {
            get
            {
                // Frees transaction rows that were claimed but left at Status 0, as ReportVerify
                // does for reports.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[ProfiTrack_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[ProfiTrack_Transactions]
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

        #endregion [ Transaction Queries ]

        #region [ TimeClockOperation Queries ]

        protected override string TimeClockSelect
        {
            get
            {
                // Time clock rows are claimed the same way and tagged with MessageType 16.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[ProfiTrack_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[ProfiTrack_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ProfiTrackTimeClockID] AS [ID]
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
	[IN].[ProfiTrack_TimeCLocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[ProfiTrack_TimeCLocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ProfiTrackTimeClockID];
";
            }
        }

        protected override string TimeClockVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[ProfiTrack_TimeClocks] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[ProfiTrack_TimeClocks]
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

        #endregion [ TimeClockOperation Queries ]

        #region [ CashOperation Queries ]

        protected override string CashOperationSelect
        {
            get
            {
                // Cash operation rows are claimed the same way and tagged with MessageType 4.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[ProfiTrack_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[ProfiTrack_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ProfiTrackCashOperationID] AS [ID]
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
                return @"UPDATE
	[IN].[ProfiTrack_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[ProfiTrack_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ProfiTrackCashOperationID];
";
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
		[IN].[ProfiTrack_CashOperations] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[ProfiTrack_CashOperations]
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

        #endregion [ CashOperation Queries ]
    }
}
