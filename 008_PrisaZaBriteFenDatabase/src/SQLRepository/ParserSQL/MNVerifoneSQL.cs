/*
 * Provides the SQL Server statements for rows of [IN].[MNVerifone_Data]. DataSelect claims a batch
 * of up to @Rows unclaimed rows with @ProcessID and Status 0 and returns it, DataUpdate applies
 * each message's Status from @Messages, and DataVerify puts rows still at Status 0 back into the
 * unclaimed state for a later select.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    internal class MNVerifoneSQL : ParserSQL
    {
        /// <summary>
        /// Passes the parser type to the base and then sets ParserType again.
        /// </summary>
        public MNVerifoneSQL(ParserType parserType) : base(parserType)
        {
            ParserType = parserType;
        }

        protected override string DataSelect
        {
            get
            {
                // The claim and the read happen in one UPDATE with OUTPUT, where DELETED gives the
                // values from before the update. NULL columns are returned as 0 or an empty
                // string, and DeviceID is the constant 0.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[MNVerifone_Data]
WHERE [ProcessID] IS NULL AND [Number] = @IdentificationPattern)
BEGIN 
UPDATE TOP (@Rows)
    [IN].[MNVerifone_Data]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[MNVerifoneDataID] AS [ID]
    , ISNULL ([DELETED].[LocationID], CAST (0 AS bigint)) AS [LocationID]
    , ISNULL( [DELETED].[ControllerID], 0 ) AS [ControllerID]
    , CAST (0 AS bigint) AS [DeviceID]
    , ISNULL ([DELETED].[Body], '') AS [Body]
    , ISNULL ([DELETED].[Number], '') AS [Number]
    , [DELETED].[CreatedOn] AS [UtcTime]
    , CAST (1 AS bit) AS [IsNew]
    , 1 AS [MessageType]
WHERE [ProcessID] IS NULL AND [Number] = @IdentificationPattern
END";
            }
        }

        /// <summary>
        /// Transaction, cash operation and unknown messages all reuse DataUpdate.
        /// </summary>
        protected override string TransactionUpdate
        {
            get
            {
                return DataUpdate;
            }
        }

        protected override string CashOperationUpdate
        {
            get
            {
                return DataUpdate;
            }
        }

        protected override string UnknownUpdate
        {
            get
            {
                return DataUpdate;
            }
        }

        protected override string DataUpdate
        {
            get
            {
                // Changes only rows whose MNVerifoneDataID equals an ID in @Messages, stamping
                // ModifiedBy and a UTC ModifiedOn.
                return @"UPDATE
	[IN].[MNVerifone_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[MNVerifone_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[MNVerifoneDataID];
";
            }
        }

        protected override string DataVerify
        {
            get
            {
                // Resets claimed rows at Status 0 whatever their ProcessID.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[MNVerifone_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[MNVerifone_Data]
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
