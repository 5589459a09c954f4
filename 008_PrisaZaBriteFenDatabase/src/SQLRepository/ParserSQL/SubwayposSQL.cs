/*
 * SubwayposSQL supplies SQL Server batches for four SubwayPOS inbound tables: cash operations,
 * reports, time clocks and transactions. A select claims up to @Rows rows whose ProcessID is NULL
 * by setting ProcessID and Status 0, and outputs them with a fixed MessageType per table. An
 * update then sets Status from the @Messages rows by ID. A verify clears ProcessID and Status on
 * any row still at Status 0. Rows therefore move from unclaimed, to claimed, to either finished or
 * released.
 */
using PrisaZa.BriteFen.Database.SQLRepository.Interfaces;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Database.SQLRepository.Enums;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    internal class SubwayposSQL : ParserSQL
    {
        /// <summary>
        /// Passes parserType to the base and also stores it in the inherited ParserType property.
        /// </summary>
        public SubwayposSQL(ParserType parserType) : base(parserType)
        {
            ParserType = parserType;
        }

        protected override string CashOperationSelect
        {
            get
            {
                return
@"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SubwayPOS_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[SubwayPOS_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SubwayPOSCashOperationID] AS [ID]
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
                return
@"UPDATE
	[IN].[SubwayPOS_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[SubwayPOS_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SubwayPOSCashOperationID];
";
            }
        }

        /// <summary>
        /// Puts cash operations that are still claimed at Status 0 back in the pool. It does this
        /// by nulling ProcessID and Status, for every such row regardless of the claiming process.
        /// </summary>
        protected override string CashOperationVerify
        {
            get
            {
                return
@"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[SubwayPOS_CashOperations] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[SubwayPOS_CashOperations]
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
        /// Claims report rows with MessageType 32. DeviceID is a constant bigint 0. The columns are
        /// aliased by name, and DeviceID is listed before ControllerID here.
        /// </summary>
        protected override string ReportSelect
        {
            get
            {
                return
@"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SubwayPOS_Reports]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP (@Rows)
	[IN].[SubwayPOS_Reports]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
	[DELETED].[SubwayPOSReportID] AS [ID]
	, ISNULL ([DELETED].[LocationID], CAST (0 AS bigint)) AS [LocationID]
	, CAST (0 AS bigint) AS [DeviceID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL ([DELETED].[Body], '') AS [Body]
	, ISNULL ([DELETED].[Number], '') AS [Number]
	, [DELETED].[CreatedOn] AS [UtcTime]
	, CAST (1 AS bit) AS [IsNew]
	, 32 AS [MessageType]
WHERE [ProcessID] IS NULL
END";
            }
        }

        protected override string ReportUpdate
        {
            get
            {
                return
@"UPDATE
	[IN].[SubwayPOS_Reports]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[SubwayPOS_Reports] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SubwayPOSReportID];
";
            }
        }

        /// <summary>
        /// Releases report rows left claimed at Status 0.
        /// </summary>
        protected override string ReportVerify
        {
            get
            {
                return
@"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[SubwayPOS_Reports] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[SubwayPOS_Reports]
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
        /// Claims time clock rows with MessageType 16, reading DeviceID from the row.
        /// </summary>
        protected override string TimeClockSelect
        {
            get
            {
                return
@"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SubwayPOS_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[SubwayPOS_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SubwayPOSTimeClockID] AS [ID]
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
                return
@"UPDATE
	[IN].[SubwayPOS_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[SubwayPOS_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SubwayPOSTimeClockID];
";
            }
        }

        /// <summary>
        /// Releases time clock rows left claimed at Status 0.
        /// </summary>
        protected override string TimeClockVerify
        {
            get
            {
                return
@"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[SubwayPOS_TimeClocks] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[SubwayPOS_TimeClocks]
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

        protected override string TransactionSelect
        {
            get
            {
                return
@"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SubwayPOS_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[SubwayPOS_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SubwayPOSTransactionID] AS [ID]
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
                return
@"UPDATE
	[IN].[SubwayPOS_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[SubwayPOS_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SubwayPOSTransactionID];
";
            }
        }

        /// <summary>
        /// Releases transaction rows left claimed at Status 0.
        /// </summary>
        protected override string TransactionVerify
        {
            get
            {
                return
@"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[SubwayPOS_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[SubwayPOS_Transactions]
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
