/*
 * Supplies the SQL Server batches that ParserSQL runs against the four Aloha intake tables in the
 * IN schema: data, transactions, time clocks and cash operations. Each table is worked through
 * ProcessID and Status: a Select batch stamps up to @Rows unclaimed rows with the caller's
 * @ProcessID and Status 0 and returns them, an Update batch writes a Status back to each row
 * listed in the @Messages table parameter, and a Verify batch frees rows still claimed at Status
 * 0. Table and key column names are fixed in the text, and every runtime value arrives only
 * through parameters.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    class AlohaSQL : ParserSQL
    {
        /// <summary>
        /// Hands parserType to the ParserSQL base constructor and then also assigns it to the
        /// ParserType property.
        /// </summary>
        public AlohaSQL( ParserType parserType )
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
FROM [IN].[Aloha_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Aloha_Data]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
	[DELETED].[AlohaDataID] AS [ID]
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
	[IN].[Aloha_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Aloha_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[AlohaDataID];
";
            }
        }

        /// <summary>
        /// Releases rows that are claimed but still at Status 0, for example because no Update gave
        /// them another status: ProcessID and Status go back to NULL so a later DataSelect claims
        /// them again. The filter ignores which process claimed the row, so rows held by any
        /// ProcessID are reset.
        /// </summary>
        protected override string DataVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Aloha_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Aloha_Data]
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
        /// Same claim pattern as DataSelect, on Aloha_Transactions keyed by AlohaTransactionID,
        /// tagging each row with MessageType 1 instead of 8.
        /// </summary>
        protected override string TransactionSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Aloha_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Aloha_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[AlohaTransactionID] AS [ID]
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
	[IN].[Aloha_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Aloha_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[AlohaTransactionID];
";
            }
        }

        /// <summary>
        /// Frees claimed Aloha_Transactions rows left at Status 0 so TransactionSelect can pick
        /// them up again.
        /// </summary>
        protected override string TransactionVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Aloha_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Aloha_Transactions]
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
        /// Claims Aloha_TimeClocks rows by AlohaTimeClockID and tags them with MessageType 16.
        /// </summary>
        protected override string TimeClockSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Aloha_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Aloha_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[AlohaTimeClockID] AS [ID]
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
	[IN].[Aloha_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Aloha_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[AlohaTimeClockID];
";
            }
        }

        /// <summary>
        /// Claims Aloha_CashOperations rows and tags them with MessageType 4; since all four Select
        /// batches return the same column list, this constant is the only column that tells their
        /// rows apart.
        /// </summary>
        protected override string CashOperationSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Aloha_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Aloha_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[AlohaCashOperationID] AS [ID]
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
	[IN].[Aloha_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Aloha_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[AlohaCashOperationID];
";
            }
        }
    }
}
