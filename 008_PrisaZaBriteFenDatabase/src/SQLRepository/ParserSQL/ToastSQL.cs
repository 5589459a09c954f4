/*
 * Builds the SQL for five inbound Toast tables: reports, transactions, time clocks, cash
 * operations and data. Each table has a select, an update and a verify, all taking @ProcessID. The
 * select claims up to @Rows rows with no ProcessID, marks them Status 0 and returns them. The
 * update sets each listed row's status from the @Messages table. The verify unclaims any row whose
 * status is still 0, so the next select can return it again. Only the table, its key column and
 * the MessageType constant change between the five sets.
 */
namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    using PrisaZa.BriteFen.Objects.Parsers;

    internal class ToastSQL : ParserSQL
    {
        #region [ Constructors ]

        /// <summary>
        /// Hands the parser type to the base constructor and then assigns it to ParserType as well.
        /// </summary>
        public ToastSQL( ParserType parserType ) : base( parserType )
        {
            this.ParserType = parserType;
        }

        #endregion [ Constructors ]

        #region [ Report Queries ]

        protected override string ReportSelect
        {
            get
            {
                // If no row has a null ProcessID, the IF EXISTS test is false and the batch yields
                // no result set at all. Otherwise UPDATE TOP picks at most @Rows unclaimed rows in
                // no guaranteed order: with @Rows 10 and 4 waiting, all 4 are stamped. OUTPUT
                // takes pre-update values from DELETED, maps null IDs to 0 and null number or body
                // to '', and passes CreatedOn through as UtcTime.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Toast_Reports]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Toast_Reports]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
	[DELETED].[ToastReportID] AS [ID]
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
                // Only rows whose ToastReportID appears as an ID in @Messages are touched. Each
                // takes that message's Status, with ModifiedBy set to @ProcessID and ModifiedOn
                // set to the current UTC time.
                return @"UPDATE
	[IN].[Toast_Reports]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Toast_Reports] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ToastReportID];
";
            }
        }

        protected override string ReportVerify
        {
            get
            {
                // Nulls ProcessID and Status on all rows claimed but still at Status 0, no matter
                // which process holds them, so ReportSelect sees them as unclaimed. A nonzero
                // status written by ReportUpdate keeps a row out of this reset.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Toast_Reports] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Toast_Reports]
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
                // Claims transaction rows as ReportSelect does, with MessageType 1 on every
                // returned row.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Toast_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Toast_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ToastTransactionID] AS [ID]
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
                // Copies statuses from @Messages onto transaction rows whose ToastTransactionID
                // matches.
                return @"UPDATE
	[IN].[Toast_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Toast_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ToastTransactionID];
";
            }
        }

        protected override string TransactionVerify
        {
            get
            {
                // Returns transaction rows left at Status 0 to the unclaimed pool.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Toast_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Toast_Transactions]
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
FROM [IN].[Toast_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Toast_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ToastTimeClockID] AS [ID]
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
	[IN].[Toast_TimeCLocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Toast_TimeCLocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ToastTimeClockID];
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
		[IN].[Toast_TimeClocks] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Toast_TimeClocks]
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
FROM [IN].[Toast_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Toast_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ToastCashOperationID] AS [ID]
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
                // Copies statuses from @Messages onto cash operation rows matched by
                // ToastCashOperationID.
                return @"UPDATE
	[IN].[Toast_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Toast_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ToastCashOperationID];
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
		[IN].[Toast_CashOperations] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Toast_CashOperations]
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

        #region [ Data Queries ]

        protected override string DataSelect
        {
            get
            {
                // Data rows are claimed the same way and tagged with MessageType 8, the same value
                // MaitreD data rows carry. Report rows here carry 32, as ProfiTrack reports do.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Toast_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Toast_Data]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[ToastDataID] AS [ID]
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
                // Writes back statuses for data rows, matched on ToastDataID.
                return @"UPDATE
	[IN].[Toast_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Toast_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[ToastDataID];
";
            }
        }

        protected override string DataVerify
        {
            get
            {
                // Frees data rows still at Status 0 so DataSelect can claim them again. A status
                // of 0 sent through DataUpdate therefore also leads to the row being freed.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Toast_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Toast_Data]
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

        #endregion [ Data Queries ]
    }
}
