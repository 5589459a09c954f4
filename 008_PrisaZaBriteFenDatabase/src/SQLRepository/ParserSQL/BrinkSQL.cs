/*
 * Holds the SQL text ParserSQL uses to move Brink records out of four IN tables (data,
 * transactions, time clocks, cash operations) in batches. A Select claims unclaimed rows by
 * writing @ProcessID and Status 0 and returns them in a shared column shape, an Update copies
 * per-row Status values from the @Messages table parameter, and a Verify puts rows stuck at Status
 * 0 back into the unclaimed pool. The expected order per table is Select, then Update with the
 * results, with Verify run to recover rows whose Status was never changed from 0.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    class BrinkSQL : ParserSQL
    {
        /// <summary>
        /// Passes parserType up to the base class and stores it again in ParserType.
        /// </summary>
        public BrinkSQL( ParserType parserType )
            : base( parserType )
        {
            ParserType = parserType;
        }

        protected override string DataSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Brink_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Brink_Data]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
	[DELETED].[BrinkDataID] AS [ID]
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
                return @"UPDATE
	[IN].[Brink_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Brink_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[BrinkDataID];
";
            }
        }

        /// <summary>
        /// Resets every Brink_Data row with a ProcessID and Status 0 to unclaimed, whichever
        /// process holds it, and records the caller in ModifiedBy and the time in ModifiedOn. Rows
        /// given any other Status by Update stay claimed and are not selected again.
        /// </summary>
        protected override string DataVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Brink_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Brink_Data]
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
        /// Claims Brink_Transactions rows exactly as DataSelect does, returning BrinkTransactionID
        /// as ID with MessageType 1.
        /// </summary>
        protected override string TransactionSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Brink_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Brink_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[BrinkTransactionID] AS [ID]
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
	[IN].[Brink_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Brink_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[BrinkTransactionID];
";
            }
        }

        /// <summary>
        /// Returns claimed Brink_Transactions rows still at Status 0 to the unclaimed state.
        /// </summary>
        protected override string TransactionVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Brink_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Brink_Transactions]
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
        /// Claims Brink_TimeClocks rows, returning BrinkTimeClockID as ID with MessageType 16.
        /// </summary>
        protected override string TimeClockSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Brink_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Brink_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[BrinkTimeClockID] AS [ID]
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
	[IN].[Brink_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Brink_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[BrinkTimeClockID];
";
            }
        }

        /// <summary>
        /// Claims Brink_CashOperations rows, returning BrinkCashOperationID as ID with MessageType
        /// 4.
        /// </summary>
        protected override string CashOperationSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Brink_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Brink_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[BrinkCashOperationID] AS [ID]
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
	[IN].[Brink_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Brink_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[BrinkCashOperationID];
";
            }
        }
    }
}
