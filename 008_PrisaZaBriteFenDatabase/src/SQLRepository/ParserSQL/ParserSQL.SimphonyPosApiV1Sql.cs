/*
 * Overrides the ParserSQL statement properties with SQL for the Micros cash operation, time clock
 * and transaction tables. Each Select stamps up to @Rows rows that have a NULL ProcessID with
 * @ProcessID and Status 0. It returns their earlier values as ID, LocationID, ControllerID,
 * DeviceID, Number, Body, UtcTime, IsNew and MessageType. Each Update joins the @Messages table on
 * the same key column that Select returns as ID and copies its Status. Each Verify puts rows left
 * at Status 0 back to NULL, undoing claims that never received a final Status.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    /// <summary>
    /// SQL for the Micros tables. Cash operations, time clocks and transactions each have a Verify
    /// that releases unfinished claims.
    /// </summary>
    internal class MicrosSQL : ParserSQL
    {
        #region Constructors

        public MicrosSQL(ParserType parserType)
            : base(parserType)
        {
            ParserType = parserType;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// When there are no unclaimed cash operations, the guard skips the UPDATE and the batch
        /// returns no result set. Otherwise rows come back as MessageType 4, with NULL IDs as 0 and
        /// NULL text as ''.
        /// </summary>
        protected override string CashOperationSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Micros_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Micros_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[MicrosCashOperationID] AS [ID]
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
	[IN].[Micros_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Micros_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[MicrosCashOperationID];
";
            }
        }

        protected override string CashOperationVerify
        {
            get
            {
                // Resets cash operations stuck at Status 0 so a later run can claim them.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Micros_CashOperations] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Micros_CashOperations]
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
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Micros_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Micros_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[MicrosTimeClockID] AS [ID]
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
	[IN].[Micros_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Micros_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[MicrosTimeClockID];
";
            }
        }

        protected override string TimeClockVerify
        {
            get
            {
                // Resets time clocks stuck at Status 0 so a later run can claim them.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Micros_TimeClocks] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Micros_TimeClocks]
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
        /// Applies the same guarded claim to transactions, tagged MessageType 1.
        /// </summary>
        protected override string TransactionSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Micros_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Micros_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[MicrosTransactionID] AS [ID]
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
	[IN].[Micros_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Micros_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[MicrosTransactionID];
";
            }
        }

        /// <summary>
        /// Releases transactions claimed by any process that are still at Status 0. Rows that
        /// TransactionUpdate has already given a non-zero Status are left alone.
        /// </summary>
        protected override string TransactionVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Micros_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Micros_Transactions]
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
