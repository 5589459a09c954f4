/*
 * Subshop2000SQL supplies the SQL Server batches for five inbound tables: cash operations, data,
 * reports, time clocks and transactions. Each table gets three batches. The select batch claims up
 * to @Rows unclaimed rows by stamping @ProcessID and Status 0, then returns them as messages. The
 * update batch writes the final Status for each ID listed in the @Messages table. The verify batch
 * releases rows that are still claimed with Status 0, so a later select can claim them again. All
 * three batches coordinate only through the ProcessID and Status columns of each table.
 */
using PrisaZa.BriteFen.Database.SQLRepository.Interfaces;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Database.SQLRepository.Enums;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    internal class Subshop2000SQL : ParserSQL
    {
        /// <summary>
        /// Hands parserType to the base constructor and also writes it to the inherited ParserType
        /// property.
        /// </summary>
        public Subshop2000SQL(ParserType parserType) : base(parserType)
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
FROM [IN].[Subshop2000_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Subshop2000_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[Subshop2000CashOperationID] AS [ID]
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
	[IN].[Subshop2000_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Subshop2000_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[Subshop2000CashOperationID];
";
            }
        }

        /// <summary>
        /// Releases cash operations that are claimed but still at Status 0. It does this by
        /// clearing both ProcessID and Status, so the select batch sees them as unclaimed again.
        /// The release matches every such row, whichever ProcessID claimed it.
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
		[IN].[Subshop2000_CashOperations] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Subshop2000_CashOperations]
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
        /// Same claim-and-return pattern as the cash operation select, but on the data table with
        /// MessageType 8. DeviceID is output as a fixed bigint 0 instead of being read from the
        /// row.
        /// </summary>
        protected override string DataSelect
        {
            get
            {
                return
@"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Subshop2000_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP (@Rows)
                    [IN].[Subshop2000_Data]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[Subshop2000DataID] AS [ID]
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

        protected override string DataUpdate
        {
            get
            {
                return
@"UPDATE
	[IN].[Subshop2000_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Subshop2000_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[Subshop2000DataID];
";
            }
        }

        /// <summary>
        /// Returns claimed data rows still at Status 0 to the unclaimed pool.
        /// </summary>
        protected override string DataVerify
        {
            get
            {
                return
@"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Subshop2000_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Subshop2000_Data]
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
        /// Claims report rows and tags them with MessageType 32. As in the data select, DeviceID is
        /// a constant bigint 0.
        /// </summary>
        protected override string ReportSelect
        {
            get
            {
                return
@"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Subshop2000_Reports]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP (@Rows)
    [IN].[Subshop2000_Reports]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[Subshop2000ReportID] AS [ID]
    , ISNULL ([DELETED].[LocationID], CAST (0 AS bigint)) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
    , CAST (0 AS bigint) AS [DeviceID]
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
@"
UPDATE
	[IN].[Subshop2000_Reports]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Subshop2000_Reports] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[Subshop2000ReportID];
";
            }
        }

        /// <summary>
        /// Releases claimed report rows that were left at Status 0.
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
		[IN].[Subshop2000_Reports] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Subshop2000_Reports]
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
        /// Claims time clock rows with MessageType 16. The ID column in the output is
        /// SUBSHOP2000TimeClock.
        /// </summary>
        protected override string TimeClockSelect
        {
            get
            {
                return
@"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SUBSHOP2000_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[SUBSHOP2000_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SUBSHOP2000TimeClock] AS [ID]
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

        /// <summary>
        /// Releases claimed time clock rows left at Status 0, clearing both ProcessID and Status.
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
		[IN].[Subshop2000_TimeClocks] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Subshop2000_TimeClocks]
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

        protected override string TimeClockUpdate
        {
            get
            {
                return
@"UPDATE
	[IN].[Subshop2000_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Subshop2000_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[Subshop2000TimeClock];
";
            }
        }

        protected override string TransactionSelect
        {
            get
            {
                return
@"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Subshop2000_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Subshop2000_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[Subshop2000Transaction] AS [ID]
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
	[IN].[Subshop2000_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Subshop2000_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[Subshop2000Transaction];
";
            }
        }

        /// <summary>
        /// Releases claimed transaction rows still at Status 0, so a later select can claim them
        /// again.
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
		[IN].[Subshop2000_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Subshop2000_Transactions]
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
