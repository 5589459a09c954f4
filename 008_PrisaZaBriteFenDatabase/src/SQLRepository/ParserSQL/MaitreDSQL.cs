/*
 * Builds the SQL for the [IN].[MaitreD_Data] table as three statements that share @ProcessID.
 * DataSelect claims a batch of unclaimed rows and returns them. DataUpdate writes each row's
 * status back from the @Messages table. DataVerify releases claimed rows whose status is still 0,
 * so a later select can take them again. Only the data queries are overridden in this class.
 */
namespace PrisaZa.BriteFen.Database.SQLRepository.ParserSQL
{
    using PrisaZa.BriteFen.Objects.Parsers;

    internal class MaitreDSQL : ParserSQL
    {
        #region [ Constructors ]

        /// <summary>
        /// Passes the parser type to the base constructor, then assigns the same value to
        /// ParserType here.
        /// </summary>
        public MaitreDSQL( ParserType parserType ) : base( parserType )
        {
            this.ParserType = parserType;
        }

        #endregion [ Constructors ]

        #region [ Data Queries ]

        protected override string DataSelect
        {
            get
            {
                // Returned rows carry MessageType 8. A row that DataUpdate gives a status other
                // than 0 stays claimed, while one left at 0 is reset by DataVerify.
                return @"
IF EXISTS( SELECT TOP 1 1
FROM [IN].[MaitreD_Data]
WHERE [ProcessID] IS NULL)
BEGIN
UPDATE TOP( @Rows )
	[IN].[MaitreD_Data]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[MaitreDDataID] AS [ID]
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
	[IN].[MaitreD_Data]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[MaitreD_Data] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[MaitreDDataID];
";
            }
        }

        protected override string DataVerify
        {
            get
            {
                return @"IF EXISTS
(
	SELECT 1
	FROM
		[IN].[MaitreD_Data] WITH(nolock)
	WHERE
		[ProcessID] IS NOT NULL
		AND
		[Status] = 0
)
BEGIN
	UPDATE
		[IN].[MaitreD_Data]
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

        #endregion [ Data Queries ]
    }
}
