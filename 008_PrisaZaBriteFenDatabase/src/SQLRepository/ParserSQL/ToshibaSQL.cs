/*
 * Produces the query text for the Toshiba inbound tables, where rows move from unclaimed to
 * claimed to reported. A Select marks a batch with @ProcessID and Status 0 and outputs it. An
 * Update writes back per-row statuses supplied in @Messages. A Verify frees claimed rows whose
 * Status is still 0. For one batch, Select must run before Update, because Update only changes
 * rows whose IDs the caller passes in.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    /// <summary>
    /// Overrides the query-text properties of ParserSQL for the Toshiba tables and holds no state
    /// of its own.
    /// </summary>
    internal class ToshibaSQL
        : ParserSQL
    {
        /// <summary>
        /// Hands parserType to the base constructor and then assigns ParserType from the same
        /// argument.
        /// </summary>
        public ToshibaSQL( ParserType parserType ) : base( parserType ) => ParserType = parserType;

        // Protected Properties

        protected override string CashOperationSelect
        {
            get
            {
                // OUTPUT reads DELETED, the row image before the update. None of the output
                // columns are the ones the SET changes, so the values match the stored row.
                // ProcessID and Status are not returned. The literal 4 is the MessageType for this
                // table.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Toshiba_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Toshiba_CashOperations]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[ToshibaCashOperationID] AS [ID]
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
                // A claimed row that is missing from @Messages keeps Status 0, which leaves it
                // open to the next CashOperationVerify.
                return @"UPDATE
    [IN].[Toshiba_CashOperations]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Toshiba_CashOperations] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[ToshibaCashOperationID];
";
            }
        }

        protected override string CashOperationVerify
        {
            get
            {
                // Checks Status = 0 together with a non-null ProcessID. Rows that were never
                // claimed are therefore skipped, and so are rows whose status was reported as
                // anything other than 0.
                return @"IF EXISTS
(
    SELECT 1
    FROM
        [IN].[Toshiba_CashOperations] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[Toshiba_CashOperations]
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
                // Claims time-clock rows keyed by ToshibaTimeClockID and tags them with
                // MessageType 16.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Toshiba_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Toshiba_TimeClocks]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[ToshibaTimeClockID] AS [ID]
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
    [IN].[Toshiba_TimeClocks]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Toshiba_TimeClocks] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[ToshibaTimeClockID];
";
            }
        }

        protected override string TimeClockVerify
        {
            get
            {
                // ModifiedBy records the @ProcessID of the process that runs this reset, not of
                // the one that claimed the row. The reset does not filter by ProcessID, so it
                // frees rows claimed by any process.
                return @"IF EXISTS
(
    SELECT 1
    FROM
        [IN].[Toshiba_TimeClocks] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[Toshiba_TimeClocks]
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
                // Claims transaction rows with MessageType 1. An @Rows of 0 claims nothing but
                // still returns an empty result set whenever unclaimed rows exist.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Toshiba_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Toshiba_Transactions]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[ToshibaTransactionID] AS [ID]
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
    [IN].[Toshiba_Transactions]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Toshiba_Transactions] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[ToshibaTransactionID];
";
            }
        }

        protected override string TransactionVerify
        {
            get
            {
                // Frees transaction rows left at Status 0 after claiming, so the next
                // TransactionSelect can return them again.
                return @"IF EXISTS
(
    SELECT 1
    FROM
        [IN].[Toshiba_Transactions] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[Toshiba_Transactions]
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
