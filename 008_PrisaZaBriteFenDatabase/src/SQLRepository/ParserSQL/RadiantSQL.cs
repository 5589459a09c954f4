/*
 * Supplies the T-SQL text that the ParserSQL base class runs against the Radiant tables in the
 * [IN] schema, as overridden string properties grouped by message kind. Each Select script claims
 * up to @Rows rows that have no ProcessID. It sets ProcessID to @ProcessID and Status to 0, then
 * returns the pre-update values with null IDs turned into 0, null text turned into an empty
 * string, IsNew fixed at 1 and a constant MessageType. Each Update script copies Status from the
 * @Messages table parameter onto the rows whose ID column matches. Each Verify script clears
 * ProcessID and Status on rows still at Status 0, so they become claimable again. The caller binds
 * @Rows, @ProcessID and @Messages.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    internal class RadiantSQL : ParserSQL
    {
        /// <summary>
        /// ParserType is set directly in addition to being passed to the base constructor.
        /// </summary>
        public RadiantSQL( ParserType parserType )
            : base( parserType )
        {
            ParserType = parserType;
        }

        protected override string ActionSelect
        {
            // The IF EXISTS guard skips the UPDATE when nothing is unclaimed. In that case the
            // script produces no result set rather than an empty one.
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Radiant_Actions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Radiant_Actions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[RadiantActionID] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UtcTime]
    , CAST( 1 AS bit ) AS [IsNew]
    , 2 AS [MessageType]
WHERE
    [ProcessID] IS NULL
END";
        }
        protected override string ActionVerify
        {
            get => @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Radiant_Actions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Radiant_Actions]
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
        protected override string ActionUpdate
        {
            get => @"UPDATE
	[IN].[Radiant_Actions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Radiant_Actions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[RadiantActionID];
";
        }

        protected override string CashOperationSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Radiant_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Radiant_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[RadiantCashOperationID] AS [ID]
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
        /// <summary>
        /// Puts cash operations stuck at Status 0 back in the unclaimed pool for
        /// CashOperationSelect.
        /// </summary>
        protected override string CashOperationVerify
        {
            get => @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Radiant_CashOperations] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Radiant_CashOperations]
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
        protected override string CashOperationUpdate
        {
            get => @"UPDATE
	[IN].[Radiant_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Radiant_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[RadiantCashOperationID];
";
        }

        protected override string DataSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Radiant_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Radiant_Data]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[RadiantDataID] AS [ID]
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
        /// <summary>
        /// Clears ProcessID and Status on Radiant_Data rows left at Status 0.
        /// </summary>
        protected override string DataVerify
        {
            get => @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Radiant_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Radiant_Data]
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
        protected override string DataUpdate
        {
            get => @"UPDATE
	[IN].[Radiant_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Radiant_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[RadiantDataID];
";
        }

        protected override string ReportSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Radiant_Reports]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Radiant_Reports]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[RadiantReportID] AS [ID]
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
        /// <summary>
        /// Releases reports still at Status 0 so a later ReportSelect can claim them.
        /// </summary>
        protected override string ReportVerify
        {
            get => @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Radiant_Reports] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Radiant_Reports]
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
        protected override string ReportUpdate
        {
            get => @"UPDATE
	[IN].[Radiant_Reports]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Radiant_Reports] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[RadiantReportID];
";
        }

        protected override string TimeClockSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Radiant_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Radiant_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[RadiantTimeClock] AS [ID]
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
        /// <summary>
        /// Resets time clock rows at Status 0 to unclaimed.
        /// </summary>
        protected override string TimeClockVerify
        {
            get => @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Radiant_TimeClocks] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Radiant_TimeClocks]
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
        protected override string TimeClockUpdate
        {
            get => @"UPDATE
	[IN].[Radiant_TimeCLocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Radiant_TimeCLocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[RadiantTimeClock];
";
        }

        protected override string TransactionSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Radiant_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Radiant_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[RadiantTransaction] AS [ID]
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
        /// <summary>
        /// Releases transactions still at Status 0, whichever process holds them.
        /// </summary>
        protected override string TransactionVerify
        {
            get => @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Radiant_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Radiant_Transactions]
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
        protected override string TransactionUpdate
        {
            get => @"UPDATE
	[IN].[Radiant_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Radiant_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[RadiantTransaction];
";
        }
    }
}
