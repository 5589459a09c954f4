/*
 * Overrides the ParserSQL statement properties with SQL for the MicrosSimphony cash operation,
 * time clock and transaction tables. For each kind, Select claims a batch, Update writes back the
 * Status from each message, and Verify releases claims left at Status 0. A row therefore moves
 * from a NULL ProcessID to claimed with Status 0. From there it takes either the Status sent in
 * @Messages or goes back to NULL. The three statement sets differ only in table, key column and
 * MessageType: 4, 16 and 1.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    /// <summary>
    /// SQL for the MicrosSimphony tables, with Verify statements for all three record kinds, as
    /// the Micros tables have.
    /// </summary>
    internal class MicrosSimphonySQL : ParserSQL
    {
        #region Constructors

        public MicrosSimphonySQL(ParserType parserType)
            : base(parserType)
        {
            ParserType = parserType;
        }

        #endregion

        #region Protected Properties

        protected override string CashOperationSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[MicrosSimphony_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[MicrosSimphony_CashOperations]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[MicrosSimphonyCashOperationID] AS [ID]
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
    [IN].[MicrosSimphony_CashOperations]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[MicrosSimphony_CashOperations] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[MicrosSimphonyCashOperationID];
";
            }
        }

        /// <summary>
        /// For example, if Update reported a Status for only 15 rows of a 20-row batch, 5 rows stay
        /// at Status 0. This statement sets ProcessID and Status back to NULL on those 5, and the
        /// next CashOperationSelect can claim them.
        /// </summary>
        protected override string CashOperationVerify
        {
            get
            {
                return @"IF EXISTS
(
    SELECT 1
    FROM
        [IN].[MicrosSimphony_CashOperations] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[MicrosSimphony_CashOperations]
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
        /// Time clocks are returned as MessageType 16, with the same column names and order as the
        /// other Selects in this class.
        /// </summary>
        protected override string TimeClockSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[MicrosSimphony_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[MicrosSimphony_TimeClocks]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[MicrosSimphonyTimeClockID] AS [ID]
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
    [IN].[MicrosSimphony_TimeClocks]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[MicrosSimphony_TimeClocks] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[MicrosSimphonyTimeClockID];
";
            }
        }

        /// <summary>
        /// Runs as a single UPDATE, so it releases the stuck time clocks of every process at once.
        /// </summary>
        protected override string TimeClockVerify
        {
            get
            {
                return @"IF EXISTS
(
    SELECT 1
    FROM
        [IN].[MicrosSimphony_TimeClocks] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[MicrosSimphony_TimeClocks]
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
        /// Transactions are tagged MessageType 1. IsNew is the constant 1 for every returned row,
        /// whatever the stored state.
        /// </summary>
        protected override string TransactionSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[MicrosSimphony_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
    [IN].[MicrosSimphony_Transactions]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[MicrosSimphonyTransactionID] AS [ID]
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
    [IN].[MicrosSimphony_Transactions]
SET
    [Status] = [M].[Status]
    , [ModifiedBy] = @ProcessID
    , [ModifiedOn] = GETUTCDATE()
FROM
    [IN].[MicrosSimphony_Transactions] AS [T] WITH(nolock)
        INNER JOIN
            @Messages AS [M]
                ON [M].[ID] = [T].[MicrosSimphonyTransactionID];
";
            }
        }

        /// <summary>
        /// The EXISTS probe reads WITH(nolock), but the UPDATE evaluates its own WHERE again. The
        /// probe therefore only skips the write when nothing matches.
        /// </summary>
        protected override string TransactionVerify
        {
            get
            {
                return @"IF EXISTS
(
    SELECT 1
    FROM
        [IN].[MicrosSimphony_Transactions] WITH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] = 0
)
BEGIN
    UPDATE
        [IN].[MicrosSimphony_Transactions]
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

        #endregion
    }
}
