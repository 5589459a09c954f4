/*
 * Supplies the T-SQL text that the ParserSQL base class runs against the Capri tables in the [IN]
 * schema, one group of overridden string properties per message kind. The Select scripts claim a
 * batch of rows by stamping them with @ProcessID and Status 0. They then return the row values
 * from before that update, with nulls replaced by 0 or an empty string and a constant MessageType
 * added. The Update scripts then copy each message's final Status from the @Messages table
 * parameter, joined on the row ID. The Verify scripts clear ProcessID and Status on any row still
 * at Status 0, so a batch that never reached its Update can be claimed again. The caller must bind
 * @Rows, @ProcessID and, for Update, @Messages with ID and Status columns.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    internal class CapriSQL : ParserSQL
    {
        /// <summary>
        /// ParserType is assigned here as well as being handed to the base constructor.
        /// </summary>
        public CapriSQL( ParserType parserType )
            : base( parserType )
        {
            ParserType = parserType;
        }

        protected override string ActionSelect
        {
            // The OUTPUT clause reads DELETED, meaning the values before this UPDATE. IsNew is
            // therefore 1 only for rows whose old Status was NULL, and 0 for the re-picked Status
            // 5 rows. MessageType is the constant 2 for actions.
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Capri_Actions]
WHERE [CapriActionID] IN
    (
        SELECT TOP( @Rows )
            [CapriActionID]
        FROM
            [IN].[Capri_Actions]
        WHERE
            [ProcessID] IS NULL
        UNION ALL
        SELECT TOP( @Rows )
            [CapriActionID]
        FROM
            [IN].[Capri_Actions]
        WHERE
            [ProcessID] IS NOT NULL
            AND
            [Status] = 5 -- WAITING STATUS
    )
)
BEGIN
UPDATE
    [IN].[Capri_Actions]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[CapriActionID] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
    , ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
    , ISNULL( [DELETED].[Body], '' ) AS [Body]
    , [DELETED].[CreatedOn] AS [UtcTime]
    , 2 AS [MessageType]
    , CAST( (
        CASE
            WHEN [DELETED].[Status] IS NULL THEN 1
            ELSE 0
        END
    ) AS bit ) AS [IsNew]
WHERE
    [CapriActionID] IN
    (
        SELECT TOP( @Rows )
            [CapriActionID]
        FROM
            [IN].[Capri_Actions]
        WHERE
            [ProcessID] IS NULL
        UNION ALL
        SELECT TOP( @Rows )
            [CapriActionID]
        FROM
            [IN].[Capri_Actions]
        WHERE
            [ProcessID] IS NOT NULL
            AND
            [Status] = 5 -- WAITING STATUS
    )
END";
        }
        protected override string ActionVerify
        {
            get => @"IF EXISTS
(
    SELECT 1
    FROM
        [IN].[Capri_Actions] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[Capri_Actions]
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
    [IN].[Capri_Actions]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Capri_Actions] AS [A] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [A].[CapriActionID];";
        }

        protected override string CashOperationSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Capri_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Capri_CashOperations]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[CapriCashOperationID] AS [ID]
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
        protected override string CashOperationUpdate
        {
            get => @"UPDATE
    [IN].[Capri_CashOperations]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Capri_CashOperations] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[CapriCashOperationID];
";
        }

        /// <summary>
        /// Same claim pattern with MessageType 8, except DeviceID is always returned as 0.
        /// LocationID and ControllerID fall back to a bigint 0, so the zero defaults carry the
        /// bigint type.
        /// </summary>
        protected override string DataSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Capri_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP (@Rows)
    [IN].[Capri_Data]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[CapriDataID] AS [ID]
    , ISNULL ([DELETED].[LocationID], CAST (0 AS bigint)) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], CAST (0 AS bigint) ) AS [ControllerID]
    , CAST (0 AS bigint) AS [DeviceID]
    , ISNULL ([DELETED].[Body], '') AS [Body]
    , ISNULL ([DELETED].[Number], '') AS [Number]
    , [DELETED].[CreatedOn] AS [UtcTime]
    , CAST (1 AS bit) AS [IsNew]
    , 8 AS [MessageType]
WHERE [ProcessID] IS NULL
END";
        }
        /// <summary>
        /// Returns Capri_Data rows stuck at Status 0 to the unclaimed state by nulling ProcessID
        /// and Status. This covers rows from any process.
        /// </summary>
        protected override string DataVerify
        {
            get => @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Capri_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Capri_Data]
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
	[IN].[Capri_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Capri_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[CapriDataID];
";
        }

        protected override string ReportSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Capri_Reports]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Capri_Reports]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[CapriReportID] AS [ID]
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
        /// Resets reports left at Status 0 so ReportSelect can pick them up on a later call.
        /// </summary>
        protected override string ReportVerify
        {
            get => @"IF EXISTS
(
    SELECT 1
    FROM
        [IN].[Capri_Reports] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[Capri_Reports]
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
    [IN].[Capri_Reports]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Capri_Reports] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[CapriReportID];
";
        }

        protected override string TimeClockSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Capri_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Capri_TimeClocks]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[CapriTimeClockID] AS [ID]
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
        protected override string TimeClockUpdate
        {
            get => @"UPDATE
    [IN].[Capri_TimeClocks]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Capri_TimeClocks] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[CapriTimeClockID];
";
        }

        protected override string TransactionSelect
        {
            get => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Capri_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Capri_Transactions]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[CapriTransactionID] AS [ID]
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
        /// Releases transactions that were claimed but are still at Status 0, clearing ProcessID
        /// and Status.
        /// </summary>
        protected override string TransactionVerify
        {
            get => @"IF EXISTS
(
    SELECT 1
    FROM
        [IN].[Capri_Transactions] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[Capri_Transactions]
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
    [IN].[Capri_Transactions]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Capri_Transactions] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[CapriTransactionID];
";
        }
    }
}
