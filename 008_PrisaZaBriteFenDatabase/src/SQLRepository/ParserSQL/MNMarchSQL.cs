/*
 * Carries the SQL Server text for handling rows of [IN].[MNMarch_Data]. DataSelect claims a batch
 * by stamping ProcessID and Status 0 and returns it, DataUpdate copies each message's Status back
 * by ID, and DataVerify releases rows left at Status 0.
 */
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    internal class MNMarchSQL : ParserSQL
    {
        public MNMarchSQL(ParserType parserType) : base(parserType)
        {
            ParserType = parserType;
        }

        protected override string DataSelect
        {
            get
            {
                // Claiming and reading happen in one UPDATE with OUTPUT, returning up to @Rows
                // rows. DELETED holds the values from before the update, and DeviceID, IsNew and
                // MessageType are constants rather than columns.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[MNMarch_Data]
WHERE [ProcessID] IS NULL AND [Number] = @IdentificationPattern)
BEGIN 
UPDATE TOP (@Rows)
    [IN].[MNMarch_Data]
SET
    [ProcessID] = @ProcessID
    , [Status] = 0
OUTPUT
    [DELETED].[MNMarchDataID] AS [ID]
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
        /// Transaction and unknown messages reuse the same write-back statement.
        /// </summary>
        protected override string TransactionUpdate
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
                // Updates only rows whose MNMarchDataID appears as an ID in @Messages, and also
                // records ModifiedBy and a UTC ModifiedOn.
                return @"UPDATE
	[IN].[MNMarch_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[MNMarch_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[MNMarchDataID];
";
            }
        }

        protected override string DataVerify
        {
            get
            {
                // Any row with a ProcessID and Status 0 is reset, regardless of which process
                // claimed it.
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[MNMarch_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[MNMarch_Data]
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
