/*
 * Overrides the ParserSQL statement properties with SQL for the Gilbarco inbound cash operation,
 * report and transaction tables. Each Select claims a batch of unclaimed rows by writing
 * @ProcessID and Status 0. It returns their prior values tagged with a MessageType: 4 for cash
 * operations, 32 for reports and 1 for transactions. Each Update copies the per-row Status from
 * the @Messages table. The Report and Transaction Verify statements put rows left at Status 0 back
 * into the unclaimed pool, and cash operations have no Verify override in this class.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    internal class GilbarcoSQL : ParserSQL
    {
        #region Constructors

        public GilbarcoSQL(ParserType parserType)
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
FROM [IN].[Gilbarco_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Gilbarco_CashOperations]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[GilbarcoCashOperationID] AS [ID]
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
	[IN].[Gilbarco_CashOperations]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Gilbarco_CashOperations] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[GilbarcoCashOperationID];
";
            }
        }

        /// <summary>
        /// Report rows follow the same guarded claim and are tagged MessageType 32, a value no
        /// other Select in these classes returns.
        /// </summary>
        protected override string ReportSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Gilbarco_Reports]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Gilbarco_Reports]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[GilbarcoReportID] AS [ID]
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
        }

        protected override string ReportUpdate
        {
            get
            {
                return @"UPDATE
	[IN].[Gilbarco_Reports]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Gilbarco_Reports] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[GilbarcoReportID];
";
            }
        }

        protected override string ReportVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Gilbarco_Reports] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Gilbarco_Reports]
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
        /// Transactions use the key column GilbarcoTransaction as ID both here and in
        /// TransactionUpdate. The IDs returned here are therefore the ones TransactionUpdate joins
        /// on.
        /// </summary>
        protected override string TransactionSelect
        {
            get
            {
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[Gilbarco_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[Gilbarco_Transactions]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[GilbarcoTransaction] AS [ID]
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
	[IN].[Gilbarco_Transactions]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[Gilbarco_Transactions] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[GilbarcoTransaction];
";
            }
        }

        /// <summary>
        /// ProcessID and Status are cleared together. Clearing only ProcessID would leave Status 0
        /// on an unclaimed row. Clearing only Status would keep the row outside the Select filter,
        /// which requires a NULL ProcessID.
        /// </summary>
        protected override string TransactionVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[Gilbarco_Transactions] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[Gilbarco_Transactions]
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
