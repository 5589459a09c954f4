/*
 * Supplies the SQL Server text that the base parser runs against the SNS inbound tables for cash
 * operations, time clocks and transactions. Each Select claims a batch of unclaimed rows for
 * @ProcessID and returns them as messages. Each Update writes back statuses from the @Messages
 * table. TransactionVerify returns transaction rows still at Status 0 to the unclaimed state.
 */
namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    using Objects.Parsers;

    internal class SNSSQL : ParserSQL
    {
        public SNSSQL( ParserType parserType ) : base( parserType )
        {
            ParserType = parserType;
        }
        protected override string CashOperationSelect => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SNS_CashOperations]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
 [IN].[SNS_CashOperations]
SET
 [ProcessID] = @ProcessID
 , [Status] = 0
OUTPUT
    [DELETED].[SNSCashOperationID] AS [ID]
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

        /// <summary>
        /// Copies each message's Status onto the row whose SNSCashOperationID equals its ID and
        /// stamps ModifiedBy and ModifiedOn. Rows with no matching message keep their values.
        /// </summary>
        protected override string CashOperationUpdate => @"UPDATE
 [IN].[SNS_CashOperations]
SET
 [Status] = [M].[Status]
 , [ModifiedBy] = @ProcessID
 , [ModifiedOn] = GETUTCDATE()
FROM
 [IN].[SNS_CashOperations] AS [T] WITH(nolock)
  INNER JOIN
   @Messages AS [M]
    ON [M].[ID] = [T].[SNSCashOperationID];
";

        /// <summary>
        /// Uses the same claim pattern as the cash operation query, on time clock rows, tagged
        /// MessageType 16.
        /// </summary>
        protected override string TimeClockSelect => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SNS_TimeClocks]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[SNS_TimeClocks]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[SNSTimeClockID] AS [ID]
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

        protected override string TimeClockUpdate => @"UPDATE
	[IN].[SNS_TimeClocks]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[SNS_TimeClocks] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[SNSTimeClockID];
";

        /// <summary>
        /// Uses the same claim pattern on transaction rows, tagged MessageType 1.
        /// </summary>
        protected override string TransactionSelect => @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[SNS_Transactions]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
 [IN].[SNS_Transactions]
SET
 [ProcessID] = @ProcessID
 , [Status] = 0
OUTPUT
    [DELETED].[SNSTransactionID] AS [ID]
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

        protected override string TransactionUpdate => @"UPDATE
 [IN].[SNS_Transactions]
SET
 [Status] = [M].[Status]
 , [ModifiedBy] = @ProcessID
 , [ModifiedOn] = GETUTCDATE()
FROM
 [IN].[SNS_Transactions] AS [T] WITH(nolock)
  INNER JOIN
   @Messages AS [M]
    ON [M].[ID] = [T].[SNSTransactionID];
";

        /// <summary>
        /// Sets ProcessID and Status to NULL on every claimed transaction row still at Status 0,
        /// whichever process claimed it, so TransactionSelect can claim it again. Rows the Update
        /// moved to another status stay as they are.
        /// </summary>
        protected override string TransactionVerify => @"IF EXISTS
(
 SELECT 1
 FROM
  [IN].[SNS_Transactions] WITH(nolock)
 WHERE
  [ProcessID] IS NOT NULL
  AND
  [Status] = 0
)
BEGIN
 UPDATE
  [IN].[SNS_Transactions]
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
