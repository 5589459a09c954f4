/*
 * XpientSQL supplies SQL Server batches for three Xpient inbound tables: cash operations, time
 * clocks and transactions. Each table follows the same cycle. Select stamps up to @Rows unclaimed
 * rows with @ProcessID and Status 0 and returns them with a fixed MessageType. Update copies
 * Status from @Messages by ID. Verify releases rows still claimed at Status 0 so they can be
 * selected again.
 */
using PrisaZa.BriteFen.Database.SQLRepository.Interfaces;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Database.SQLRepository.Enums;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    internal class XpientSQL : ParserSQL
    {
        /// <summary>
        /// Forwards parserType to the base and also assigns the inherited ParserType property.
        /// </summary>
        public XpientSQL(ParserType parserType) : base(parserType)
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
FROM [IN].[Xpient_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Xpient_CashOperations]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[XpientCashOperationID] AS [ID]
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
    [IN].[Xpient_CashOperations]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Xpient_CashOperations] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[XpientCashOperationID];
";
            }
        }

        /// <summary>
        /// Clears ProcessID and Status on every cash operation still claimed at Status 0, returning
        /// it to the unclaimed pool.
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
        [IN].[Xpient_CashOperations] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[Xpient_CashOperations]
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
        /// Claims time clock rows with MessageType 16, using the same claim-and-output shape as the
        /// cash operation select.
        /// </summary>
        protected override string TimeClockSelect
        {
            get
            {
                return
@"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Xpient_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Xpient_TimeClocks]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[XpientTimeClockID] AS [ID]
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
    [IN].[Xpient_TimeClocks]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Xpient_TimeClocks] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[XpientTimeClockID];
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
        [IN].[Xpient_TimeClocks] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[Xpient_TimeClocks]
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
FROM [IN].[Xpient_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[Xpient_Transactions]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[XpientTransactionID] AS [ID]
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
    [IN].[Xpient_Transactions]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[Xpient_Transactions] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[XpientTransactionID];
";
            }
        }

        /// <summary>
        /// Releases transaction rows still claimed at Status 0, so a later select can claim them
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
        [IN].[Xpient_Transactions] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[Xpient_Transactions]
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
