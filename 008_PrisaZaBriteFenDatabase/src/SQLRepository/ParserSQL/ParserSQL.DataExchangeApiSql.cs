/*
 * Overrides the ParserSQL statement properties with SQL for the DATAEXCHANGEAPI inbound cash
 * operation, time clock and transaction tables. Each Select claims a batch of rows that have no
 * ProcessID by stamping @ProcessID and Status 0, and returns their earlier values. Each Update
 * copies the Status for each ID in the @Messages table onto the matching row. TransactionVerify
 * returns claimed transactions still at Status 0 to the unclaimed pool; transactions are the only
 * kind with a Verify override here.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    internal class DATAEXCHANGEAPISQL : ParserSQL
    {
        public DATAEXCHANGEAPISQL(ParserType parserType)
            : base(parserType)
        {
            ParserType = parserType;
        }

        #region Protected Properties

        protected override string CashOperationSelect
        {
            get
            {
                return @"UPDATE TOP( @Rows )
	[IN].[DATAEXCHANGEAPI_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[DATAEXCHANGEAPICashOperationID] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UTCTime]
    , CAST( 1 AS bit ) AS [IsNew]
    , 4 AS [MessageType]
WHERE
    [ProcessID] IS NULL;
";
            }
        }

        protected override string CashOperationUpdate
        {
            get
            {
                return @"UPDATE
	[IN].[DATAEXCHANGEAPI_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[DATAEXCHANGEAPI_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[DATAEXCHANGEAPICashOperationID];
";
            }
        }

        /// <summary>
        /// Uses the same claim pattern on the time clock table and tags rows with MessageType 16.
        /// </summary>
        protected override string TimeClockSelect
        {
            get
            {
                return @"UPDATE TOP( @Rows )
	[IN].[DATAEXCHANGEAPI_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[DATAEXCHANGEAPITimeClockID] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UTCTime]
    , CAST( 1 AS bit ) AS [IsNew]
    , 16 AS [MessageType]
WHERE
    [ProcessID] IS NULL;
";
            }
        }

        protected override string TimeClockUpdate
        {
            get
            {
                return @"UPDATE
	[IN].[DATAEXCHANGEAPI_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[DATAEXCHANGEAPI_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[DATAEXCHANGEAPITimeClockID];
";
            }
        }

        protected override string TransactionSelect
        {
            get
            {
                return @"UPDATE TOP( @Rows )
	[IN].[DATAEXCHANGEAPI_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[DATAEXCHANGEAPITransactionID] AS [ID]
    , ISNULL( [DELETED].[LocationID], 0 ) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
	, ISNULL( [DELETED].[DeviceID], 0 ) AS [DeviceID]
    , ISNULL( [DELETED].[Number], '' ) AS [Number]
	, ISNULL( [DELETED].[Body], '' ) AS [Body]
	, [DELETED].[CreatedOn] AS [UTCTime]
    , CAST( 1 AS bit ) AS [IsNew]
    , 1 AS [MessageType]
WHERE
    [ProcessID] IS NULL;
";
            }
        }

        protected override string TransactionUpdate
        {
            get
            {
                return @"UPDATE
	[IN].[DATAEXCHANGEAPI_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[DATAEXCHANGEAPI_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[DATAEXCHANGEAPITransactionID];
";
            }
        }

        /// <summary>
        /// Releases every transaction that has a ProcessID but still has Status 0, whichever
        /// process claimed it. It clears both columns so the next TransactionSelect picks the row
        /// up again. The EXISTS probe skips the write when no row matches.
        /// </summary>
        protected override string TransactionVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[DATAEXCHANGEAPI_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[DATAEXCHANGEAPI_Transactions]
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
