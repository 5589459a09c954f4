/*
 * Holds the T-SQL text that the data layer runs, grouped by subject into nested static classes,
 * with each command a string constant that the caller pairs with named parameters. Most reads
 * alias columns to object property names such as ID, GUID and Order, and many filter through a
 * table-valued @Keys parameter whose ID column holds location or entity IDs. Most writes MERGE a
 * table-valued batch into their table on natural key columns, stamp @ProcessID into CreatedBy or
 * ModifiedBy, and OUTPUT surrogate IDs so each batch row can be mapped back. The LOCAL commands
 * work a raw inbound message table through its Status, ProcessID and IsSent columns, while
 * REGISTRATION and NOTIFICATIONS hand scalars back through output parameters such as @ServiceID
 * and @Result.
 */
using Dapper;
using PrisaZa.BriteFen.Objects;
using System;
using System.Data.SqlClient;
using System.Data.Common;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// The class is public, and NOTIFICATIONS is its only public nested class; every other group is
    /// internal and reachable only from this assembly.
    /// </summary>
    public static class SQL
    {
        internal static class BRANDS
        {
            #region COMMANDS

            /// <summary>
            /// Returns every brand ordered by BrandID, aliased to ID. WITH(nolock), here and in
            /// most reads below, reads without taking shared locks, so the query may see rows from
            /// transactions that have not yet committed.
            /// </summary>
            internal const string SELECT =
@"SELECT
	[BrandID] AS [ID]
    , [Name]
FROM
	[Brand].[Brands] WITH(nolock)
ORDER BY
    [BrandID] ASC;";

            #endregion
        }

        internal static class CAMERAS
        {
            #region COMMANDS

            /// <summary>
            /// Returns cameras whose Status is not 'N'. A NULL Status also fails the &lt;&gt; 'N'
            /// test, so cameras without a status are left out too; the same NULL rule holds for
            /// every &lt;&gt; 'N' filter in this file.
            /// </summary>
            internal const string SELECT =
@"SELECT [CameraID] AS [ID]
      ,[Number]
      ,[VideoHQ]
      ,[VideoLQ]
  FROM [Camera].[Cameras] WITH(nolock)
  WHERE [Status] <> 'N'
  ORDER BY [CameraID] ASC";


            #endregion
        }

        internal static class CASH_OPERATIONS
        {
            #region COMMANDS

            /// <summary>
            /// Upserts a batch of cash operations into the transactions table, matching on business
            /// day, location, register, UniqueKey, TypeID and Number. Only the source Net is read
            /// for amounts: Gross and Net both take it and Tax is forced to 0, on update and insert
            /// alike, and inserts leave IsCustomerSale NULL. OUTPUT returns one row per source row
            /// with TransactionID and a bit IsNew, 1 when $ACTION was INSERT and 0 for UPDATE.
            /// MERGE raises an error when two source rows match the same stored row, so the batch
            /// must hold each key once.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Transaction].[Transactions] AS [T]
USING
	@CashOperations AS [X]
ON
	[T].[BusinessDayKey] = [X].[BusinessDayKey]
	AND
	[T].[LocationID] = [X].[LocationID]
    AND
    [T].[RegisterID] = [X].[RegisterID]
    AND
    [T].[UniqueKey] = [X].[UniqueKey]
    AND
    [T].[TypeID] = [X].[TypeID]
    AND
    [T].[Number] = [X].[Number]
WHEN MATCHED THEN
	UPDATE
		SET
           [EmployeeID] = [X].[EmployeeID]
		    , [Gross] = [X].[Net]
		    , [Net] = [X].[Net]
		    , [Tax] = 0
            , [VideoDateTime] = [X].[VideoDateTime]
            , [ModifiedBy] = @ProcessID
            , [ModifiedOn] = GETUTCDATE()
WHEN NOT MATCHED THEN
	INSERT
	(
		[LocationID]
		, [RegisterID]
		, [EmployeeID]
		, [TypeID]
		, [Date]
		, [BusinessDayKey]
		, [BusinessTimeKey]
		, [BusinessTimeExtKey]
		, [Number] 
		, [Gross]
		, [Net]
		, [Tax]
        , [UniqueKey]
		, [VideoDateTime]
        , [CreatedBy]
        , [IsCustomerSale]

	)
	VALUES
	(
		[LocationID]
		, [RegisterID]
		, [EmployeeID]
		, [TypeID]
		, [Date]
		, [BusinessDayKey]
		, [BusinessTimeKey]
		, [BusinessTimeExtKey]
		, [Number]
		, [Net]
		, [Net]
		, 0
        , [UniqueKey]
        , [VideoDateTime]
		, @ProcessID
        , NULL
	)
OUTPUT
	[INSERTED].[TransactionID]
	, [INSERTED].[BusinessDayKey]
    , [INSERTED].[BusinessTimeKey]
	, [INSERTED].[BusinessTimeExtKey]
	, [INSERTED].[LocationID]
	, [INSERTED].[RegisterID]
	, [INSERTED].[UniqueKey]
	, [INSERTED].[TypeID]
--    , CAST([INSERTED].[Number] AS varchar(50)) AS [Number]
    , [INSERTED].[Number]
    , CAST( (
        CASE
	        WHEN $ACTION = 'INSERT' THEN 1
	        WHEN $ACTION = 'UPDATE' THEN 0
	        ELSE 0
        END
    ) AS bit ) AS [IsNew];";

            /// <summary>
            /// Upserts receipt bodies keyed on BusinessDayKey and TransactionID, where
            /// TransactionID refers to rows of the transactions table, such as the IDs returned by
            /// MERGE above. Resending a receipt replaces its Body rather than adding a row, and a
            /// match stamps ModifiedOn with GETDATE, the server's local clock, while most other
            /// stamps in this file use GETUTCDATE.
            /// </summary>
            internal const string MERGE_RECEIPTS =
@"MERGE INTO
	[Transaction].[TransactionReceipts] AS [TR]
USING
	@Receipts AS [R]
ON
    [TR].[BusinessDayKey] = [R].[BusinessDayKey]
    AND
	[TR].[TransactionID] = [R].[TransactionID]
WHEN MATCHED THEN
	UPDATE
		SET
			[Body] = [R].[Body]
			, [ModifiedOn] = GETDATE()
			, [ModifiedBy] = @ProcessID
            , [BusinessDayKey] = [R].[BusinessDayKey]
	        , [BusinessTimeKey] = [R].[BusinessTimeKey]
WHEN NOT MATCHED THEN
	INSERT
	(
		[TransactionID]
		, [Body]
		, [CreatedBy]
        , [BusinessDayKey]
	    , [BusinessTimeKey]
	)
	VALUES
	(
		[TransactionID]
		, [Body]
		, @ProcessID
        , [BusinessDayKey]
	    , [BusinessTimeKey]
	);";

            #endregion
        }

        internal static class CONTROLLERS
        {
            #region COMMANDS

            internal const string SELECT_SERVICE_VERSIONS_SPECIFIC_LOCATION =
@"SELECT SV.[ServiceVersionID]
             , CS.[LocationID]
             , CS.[ControllerID]
             , C.[ModelID]
             , CAST(SV.[ServiceVersionID] as varchar(20)) + ':' + CAST(CS.[LocationID] AS varchar(20)) + ':' + CAST(CS.[ControllerID] AS varchar(20)) + ':' + CAST( C.[ModelID] AS varchar(20)) as ID
            FROM [EZ360Controllers].[Controller].[ServiceVersions] SV 
             INNER JOIN [EZ360Controllers].[Controller].[Services] S ON SV.ServiceID = S.ServiceID 
             INNER JOIN [EZ360Controllers].[Controller].[ServiceTypes] ST ON S.ServiceTypeID = ST.ServiceTypeID
             INNER JOIN [EZ360Controllers].[Controller].[ControllerServices] CS ON CS.ServiceVersionID = SV.ServiceVersionID 
             INNER JOIN [EZ360Objects].[Location].[Controllers] C ON C.LocationID = CS.LocationID AND C.ControllerID = CS.ControllerID
            WHERE ST.Name = 'POSDATA'
                AND C.[ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
                AND SystemID = 1
                AND C.LocationID = @locationID";

            /// <summary>
            /// Uses the same joins, filters and colon-separated ID as the query above but without
            /// the location filter, so it returns matching service versions for every location.
            /// </summary>
            internal const string SELECT_SERVICE_VERSIONS_ALL_LOCATIONS =
@"SELECT SV.[ServiceVersionID]
             , CS.[LocationID]
             , CS.[ControllerID]
             , C.[ModelID]
			 , CAST(SV.[ServiceVersionID] as varchar(20)) + ':' + CAST(CS.[LocationID] AS varchar(20)) + ':' + CAST(CS.[ControllerID] AS varchar(20)) + ':' + CAST( C.[ModelID] AS varchar(20)) as ID
            FROM [EZ360Controllers].[Controller].[ServiceVersions] SV 
             INNER JOIN [EZ360Controllers].[Controller].[Services] S ON SV.ServiceID = S.ServiceID 
             INNER JOIN [EZ360Controllers].[Controller].[ServiceTypes] ST ON S.ServiceTypeID = ST.ServiceTypeID
             INNER JOIN [EZ360Controllers].[Controller].[ControllerServices] CS ON CS.ServiceVersionID = SV.ServiceVersionID 
             INNER JOIN [EZ360Objects].[Location].[Controllers] C ON C.LocationID = CS.LocationID AND C.ControllerID = CS.ControllerID
            WHERE ST.Name = 'POSDATA'
                AND C.[ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
			    AND SystemID = 1";

            internal const string SELECT =
@"
SELECT
	[ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [LocationID]
    , [ModelID]
    , [Name]
	, CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
FROM
	[Location].[Controllers] WITH(nolock)
WHERE
	[Status] <> 'N'
	AND
	[ModelID] NOT IN (0, 10, 100)
	AND
	[ControllerID] IN
	(
		SELECT
			[ControllerID]
		FROM
			[Register].[Registers] WITH(nolock)
		WHERE
			--[Status] = 'Y'
			--AND
			[ModelID] =
			(
				SELECT
					[ModelID]
				FROM
					[Register].[Models] WITH(nolock)
				WHERE
					[Name] = @ParserName
			)
	)
    AND [LocationID] IN 
            (
                SELECT [LocationID] 
                FROM [Location].[Locations] L WITH(nolock)
                WHERE [Status] <> 'N'
            )
ORDER BY
    [ControllerID] ASC;
";

            internal const string SELECT_BY_IDS =
@"
SELECT
	[ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [LocationID]
    , [ModelID]
    , [Name]
	, CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
FROM
	[Location].[Controllers] WITH(nolock)
WHERE
	[Status] <> 'N'
	AND
	[ModelID] NOT IN (0, 10, 100)
	AND
	[LocationID] IN
	(
		SELECT
			[LocationID] 
		FROM [Location].[Locations] WITH(nolock)
		WHERE 
			[Status] <> 'N'
			AND
			[LocationID] IN (SELECT [ID] FROM @Keys )
	)
ORDER BY
    [ControllerID] ASC;
";

            internal const string IDENTIFICATION_SELECT =
@"SELECT 
        [ControllerID] AS [ID]
        , [ControllerGUID] AS [GUID]
        , [LocationID]
        , [ModelID]
        , [Name]
    	, CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
    FROM
        [Location].[Controllers] WITH(nolock)
    WHERE
        [Status] <> 'N'
        AND [ModelID] NOT IN (0, 10, 100)
        AND [LocationID] IN 
            (
                SELECT
                    [LocationID] 
                FROM [Location].[Locations] WITH(nolock)
                WHERE [Status] <> 'N'
					AND 
					[Identification] LIKE @IdentificationPattern
            )
        
        
        ";

            /// <summary>
            /// Keeps one controller per location and model: rows match on ModelID and LocationID
            /// only, so a differing Name never causes a second insert. A match sets Status back to
            /// 'Y' and assigns ModifiedBy to itself, which changes no value but still counts as an
            /// update, so OUTPUT returns matched rows beside inserted ones and every source row
            /// gets a ControllerID. ControllerGUID is not written here, yet OUTPUT reads it from
            /// the resulting row.
            /// </summary>
            internal const string MERGE =
@"
MERGE INTO
	[Location].[Controllers] AS [C]
USING
	@Controllers AS [T]
ON
	[C].[ModelID] = [T].[ModelID]
    AND
    [C].[LocationID] = [T].[LocationID]
    --AND
	--[C].[Name] = [T].[Name]
    --AND
    --[C].[Status] = 'Y'
WHEN MATCHED THEN
	UPDATE
        SET
			[Status] = 'Y'
			, [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
	INSERT
	(
		[LocationID]
		, [ModelID]
		, [Name]
		, [DisplayAs]
		, [Status]
        , [CreatedBy]
	)
	VALUES
	(
		[T].[LocationID]
		, [T].[ModelID]
		, [T].[Name]
		, [T].[DisplayAs]
		, 'Y'
        , @ProcessID
	)
OUTPUT
	INSERTED.[ControllerID]
	, INSERTED.[ControllerGUID]
	, INSERTED.[ModelID]
	, INSERTED.[Name]
	, INSERTED.[LocationID];
";

            #endregion
        }

        internal static class CONTROLLER_MODELS
        {
            #region COMMANDS

            /// <summary>
            /// Returns every controller model as ID and Name, in no set order.
            /// </summary>
            internal const string SELECT =
@"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Controller].[Models] with(nolock);";

            #endregion
        }

        internal static class DICTIONARIES
        {
            #region COMMANDS

            /// <summary>
            /// Returns the receipt tag dictionary ordered by ID, each tag with its Name and Value.
            /// </summary>
            internal const string SELECT_SALE_TAGS =
@"SELECT
    [ReceiptTagID] AS [ID]
    , [Name]	
    , [Value]
FROM
	[Transaction].[ReceiptTags] WITH(nolock)
ORDER BY 
    [ReceiptTagID] ASC;";

            /// <summary>
            /// Returns the report content tag dictionary in the same shape as SELECT_SALE_TAGS.
            /// </summary>
            internal const string SELECT_REPORT_TAGS =
@"SELECT
    [ContentTagID] AS [ID]
    , [Name]	
    , [Value]
FROM
	[Register].[ContentTags] WITH(nolock)
ORDER BY 
    [ContentTagID] ASC;";

            /// <summary>
            /// Returns translations of report content tags, one row per element and language,
            /// ordered by LanguageID so rows for one language arrive together; ElementID keeps its
            /// column name rather than being aliased to ID.
            /// </summary>
            internal const string SELECT_REPORT_TRANSLATION =
@"SELECT
    [ElementID]
    , [LanguageID]	
    , [Value]
FROM
	[LanguageDictionary].[EZ360Reports_Register_ContentTags] WITH(nolock)
ORDER BY 
    [LanguageID] ASC;";

            /// <summary>
            /// Returns translations of receipt tags in the same shape and order as
            /// SELECT_REPORT_TRANSLATION.
            /// </summary>
            internal const string SELECT_SALE_TRANSLATION =
@"SELECT
    [ElementID]
    , [LanguageID]	
    , [Value]
FROM
	[LanguageDictionary].[EZ360Sales_Transaction_ReceiptTags] WITH(nolock)
ORDER BY 
    [LanguageID] ASC;";

            /// <summary>
            /// Returns the language list ordered by ID, carrying both a short Code and a
            /// CultureCode.
            /// </summary>
            internal const string SELECT_LANGUAGES =
@"SELECT
    [LanguageID] AS [ID]
    , [Name]	
    , [DisplayAs]
    , [Code]
    , [CultureCode]
FROM
	[LanguageDictionary].[Languages] WITH(nolock)
ORDER BY 
    [LanguageID]";

            #endregion
        }

        internal static class DISCOUNTS
        {
            #region COMMANDS

            internal const string SELECT =
@"
SELECT
	[DiscountID]
	, [CategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [Name]
	, [DisplayAs]
	, ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
	[Discount].[Discounts] WITH(nolock)
WHERE
	[DiscountID] IN
	(
		SELECT
			[DiscountID]
		FROM
			[Discount].[LocationDiscounts] AS [LP] WITH(nolock)
		        INNER JOIN @Keys AS [T]
					ON [LP].[LocationID] = [T].[ID]
	)
ORDER BY
    [DiscountID] ASC;";
            internal const string SELECT_BY_LOCATIONS_IDS =
@"SELECT
	[DiscountID]
	, [CategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [Name]
	, [DisplayAs]
	, ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
	[Discount].[Discounts] WITH(nolock)
WHERE
	[DiscountID] IN
	(
		SELECT
			[DiscountID]
		FROM
			[Discount].[LocationDiscounts] AS [LP] WITH(nolock)
		        INNER JOIN @Keys AS [T]
					ON [LP].[LocationID] = [T].[ID]
	)
ORDER BY
    [DiscountID] ASC;";

            internal const string SELECT_BY_IDS =
@"SELECT
	[DiscountID]
	, [CategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [Name]
	, [DisplayAs]
	, ISNULL( [IsTransactionDiscount], 0 ) AS [IsTransactionDiscount]
    , ISNULL( [IsEmployeeMeal], 0 ) AS [IsEmployeeMeal]
FROM
	[Discount].[Discounts] WITH(nolock)
WHERE
	[DiscountID] IN
	(
		SELECT [ID] FROM @Keys
	)
ORDER BY
    [DiscountID] ASC;";

            /// <summary>
            /// Matches discounts on Name, CategoryID, RegisterModelID and BrandID, with NULL
            /// IsTransactionDiscount read as 0 on both sides so NULL and 0 match. IsEmployeeMeal is
            /// not part of the key, so a source row that differs only in that flag matches the
            /// stored discount and changes nothing. The ModifiedBy self-assignment makes matched
            /// rows count as updates so OUTPUT returns their DiscountID too, and inserts store the
            /// name uppercased with the original text in DisplayAs.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Discount].[Discounts] AS [D]
USING 
	@Discounts AS [T]
ON
	[D].[Name] = [T].[Name]
    AND	
    [D].[CategoryID] = [T].[CategoryID]
    AND
    [D].[RegisterModelID] = [T].[RegisterModelID]
    AND
    [D].[BrandID] = [T].[BrandID]
    AND
    ISNULL( [D].[IsTransactionDiscount], 0 ) = ISNULL( [T].[IsTransactionDiscount], 0 )
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = [D].[ModifiedBy]
WHEN NOT MATCHED THEN
	INSERT 
    ( 
		[CategoryID]
        , [RegisterModelID]
        , [BrandID]
		, [Name]
        , [DisplayAs]
        , [IsTransactionDiscount]
        , [IsEmployeeMeal]
        , [CreatedBy]
    )
	VALUES 
    ( 
		[T].[CategoryID]
        , [T].[RegisterModelID]
        , [T].[BrandID]
        , UPPER( [T].[Name] )
        , [T].[DisplayAs]
        , [T].[IsTransactionDiscount]
        , [T].[IsEmployeeMeal]
        , @ProcessID
    )
OUTPUT
	[INSERTED].[DiscountID]
	, [INSERTED].[Name]
	, [INSERTED].[CategoryID]
    , [INSERTED].[RegisterModelID]
    , [INSERTED].[BrandID];
";

            /// <summary>
            /// Returns the discount lines of one transaction; a NULL ParentID is returned as 0 so
            /// the caller never sees NULL there, and DiscountOrder is aliased to Order.
            /// </summary>
            internal const string SELECT_DISCOUNT_ITEMS =
@"
SELECT
    [TransactionDiscountID] AS [ID]
	, [DiscountID]
	, [Amount]
	, [Quantity]
	, ISNULL( [ParentID], 0 ) AS [ParentID]
	, [DiscountOrder] AS [Order]
FROM
	[Transaction].[TransactionDiscounts] WITH(nolock)
WHERE
	[TransactionID] = @TransactionID;
";
            #endregion
        }

        internal static class DISCOUNT_CATEGORIES
        {
            #region COMMANDS

            /// <summary>
            /// Returns every discount category ordered by CategoryID.
            /// </summary>
            internal const string SELECT =
@"SELECT
	[CategoryID]
    , [Name]
FROM
	[Discount].[Categories] WITH(nolock)
ORDER BY
    [CategoryID] ASC";

            /// <summary>
            /// Matches discount categories on Name alone. New rows store UPPER(Name) as Name and
            /// the source text as DisplayAs, so 'Coupons' is stored as 'COUPONS' with DisplayAs
            /// 'Coupons'; matched rows self-assign ModifiedBy only so OUTPUT also returns their
            /// CategoryID.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Discount].[Categories] AS [C]
USING 
	@Categories AS [T]
ON
	[C].[Name] = [T].[Name]
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
	INSERT 
    ( 
        [Name]
        , [DisplayAs]
        , [CreatedBy]
    )
	VALUES 
    ( 
        UPPER( [T].[Name] )
        , [T].[Name]
        , @ProcessID
    )
OUTPUT
	[INSERTED].[CategoryID]
	, [INSERTED].[Name];";

            #endregion
        }

        internal static class EMPLOYEES
        {
            #region COMMANDS

            /// <summary>
            /// Returns employees at the keyed locations with LocationID, EmployeeID, Number and
            /// Name; only rows with Status exactly 'Y' and IsManager exactly 0 qualify, so NULL in
            /// either column excludes the row.
            /// </summary>
            internal const string SELECT =
@"SELECT
    [LocationID]
    , [EmployeeID]
	, [Number]
	, [Name]
FROM
	[Employee].[Employees] WITH(nolock)
WHERE
	[Status] = 'Y'
	AND
    [IsManager] = 0
    AND
	[LocationID] IN
	(
		SELECT [ID] FROM @Keys
	);";
            /// <summary>
            /// Applies the same filter as SELECT but aliases EmployeeID to ID and adds DisplayAs.
            /// </summary>
            internal const string SELECT_BY_LOCATIONS_IDS =
@"SELECT
    [EmployeeID] AS [ID]
    , [LocationID]
	, [Number]
	, [Name]
	, [DisplayAs]
FROM
	[Employee].[Employees] WITH(nolock)
WHERE
	[Status] = 'Y'
	AND
    [IsManager] = 0
    AND
	[LocationID] IN
	(
		SELECT [ID] FROM @Keys
	);";
            internal const string SELECT_BY_IDS =
@"SELECT
    [EmployeeID] AS [ID]
    , [LocationID]
	, [Number]
	, [Name]
	, [DisplayAs]
FROM
	[Employee].[Employees] WITH(nolock)
WHERE
	[Status] = 'Y'
	AND
    [IsManager] = 0
    AND
	[EmployeeID] IN
	(
		SELECT [ID] FROM @Keys
	);";

            /// <summary>
            /// Matches on Number and LocationID, so the same number at two locations gives two
            /// employees, and because IsManager is not part of the key a manager row with that
            /// number matches here as well. On a match Name becomes the uppercased source name and
            /// DisplayAs the source name as given; inserts do the same, with LaborRate 0 and Status
            /// 'Y'. OUTPUT returns EmployeeID, Number and LocationID for matched and inserted rows.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Employee].[Employees] AS [E]
USING 
	@Employees AS [T]
ON
	[E].[Number] = [T].[Number]
	AND
	[E].[LocationID] = [T].[LocationID]
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = [E].[ModifiedBy],
            [Name] = UPPER( [T].[Name] ),
            [DisplayAs] = [T].[Name]

WHEN NOT MATCHED THEN
	INSERT 
    ( 
		[LocationID]
        , [Name]
        , [Number]
        , [DisplayAs]
        , [LaborRate]
        , [Status]
        , [CreatedBy]
    )
	VALUES 
    ( 
		[T].[LocationID]
        , UPPER( [T].[Name] )
        , [T].[Number]
        , [T].[Name]
        , 0
        , 'Y'
        , @ProcessID
    )
OUTPUT
	INSERTED.[EmployeeID]
	, INSERTED.[Number]
	, INSERTED.[LocationID];
";

            #endregion
        }

        internal static class EMPLOYEE_EVENTS
        {
            #region COMMANDS

            /// <summary>
            /// Stores employee events keyed on employee, business day, register, TypeID, Date and
            /// Description, so resending an identical event only refreshes EmployeeAttendanceID and
            /// the modified stamp. A NULL in any key column never compares equal, so such a row is
            /// inserted again on every call. There is no OUTPUT clause, so nothing is returned.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
    [Employee].[EmployeeEvents] AS [E]
USING 
    @EmployeeEvents AS [T]
ON
    [E].[EmployeeID] = [T].[EmployeeID]
    AND
    [E].[BusinessDayKey] = [T].[BusinessDayKey]
    AND
    [E].[RegisterID] = [T].[RegisterID]
    AND
    [E].[TypeID] = [T].[TypeID]
    AND
    [E].[Date] = [T].[Date]
    AND
    [E].[Description] = [T].[Description]
WHEN MATCHED THEN
    UPDATE
        SET
        [EmployeeAttendanceID] = [T].[EmployeeAttendanceID]
        ,[ModifiedOn] = GETUTCDATE()
        ,[ModifiedBy] = @ProcessID
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [BusinessDayKey]
        , [EmployeeAttendanceID]
        , [EmployeeID]
        , [RegisterID]
        , [Description]
        , [Date]
        , [VideoDateTime]
        , [Number]
        , [TypeID]
        , [CreatedBy]
    )
	VALUES 
    ( 
		[T].[BusinessDayKey]
        , [T].[EmployeeAttendanceID]
        , [T].[EmployeeID]
        , [T].[RegisterID]
        , [T].[Description]
        , [T].[Date]
        , [T].[VideoDateTime]
        , [T].[Number]
        , [T].[TypeID]
        , @ProcessID
    )
;
";
            /// <summary>
            /// Closes attendances: an event matches the attendance of the same employee, business
            /// day and register whose Description equals the event's MatchingKey, and that row's
            /// ClockOut takes the event Date. With no NOT MATCHED branch, an event that finds no
            /// attendance writes nothing. OUTPUT pairs each touched attendance ID with the event's
            /// own Description as Key.
            /// </summary>
            internal const string MERGE_ATTENDANCE_OUT =
@"MERGE INTO
    [Employee].[EmployeeAttendances] AS [E]
USING 
    @EmployeeEvents AS [T]
ON
    [E].[EmployeeID] = [T].[EmployeeID]
    AND
    [E].[BusinessDayKey] = [T].[BusinessDayKey]
    AND
    [E].[RegisterID] = [T].[RegisterID]
    AND
    [E].[Description] = [T].[MatchingKey]
WHEN MATCHED THEN
    UPDATE
        SET
        [E].[ClockOut] = [T].[Date]
        ,[ModifiedOn] = GETUTCDATE()
        ,[ModifiedBy] = @ProcessID
    OUTPUT
        [DELETED].[EmployeeAttendanceID] AS [ID]
        ,[T].[Description] AS [Key]
;
";
            /// <summary>
            /// Opens attendances with the same match rule as MERGE_ATTENDANCE_OUT. A new row takes
            /// ClockIn from the event Date and Description from the event's Description, not its
            /// MatchingKey, so a later event whose MatchingKey equals that Description finds this
            /// row. A match only updates the modified stamp, so a repeated clock-in keeps the first
            /// ClockIn. OUTPUT returns the attendance ID, new or existing, with the event
            /// Description as Key.
            /// </summary>
            internal const string MERGE_ATTENDANCE_IN =
@"MERGE INTO
    [Employee].[EmployeeAttendances] AS [E]
USING 
    @EmployeeEvents AS [T]
ON
    [E].[EmployeeID] = [T].[EmployeeID]
    AND
    [E].[BusinessDayKey] = [T].[BusinessDayKey]
    AND
    [E].[RegisterID] = [T].[RegisterID]
    AND
    [E].[Description] = [T].[MatchingKey]
WHEN MATCHED THEN 
    UPDATE SET
        [ModifiedOn] = GETUTCDATE()
        ,[ModifiedBy] = @ProcessID
WHEN NOT MATCHED THEN
	INSERT 
    ( 
		[BusinessDayKey]
        , [EmployeeID]
        , [ClockIn]
        , [RegisterID]
        , [Description]
        , [CreatedOn]
        , [CreatedBy]
        , [IsManualIn]
        , [IsManualOut]
    )
	VALUES
    (
		[BusinessDayKey]
        , [EmployeeID]
        , [Date]
        , [RegisterID]
        , [Description]
        , GETUTCDATE()
        , @ProcessID
        , 0
        , 0
    )
    OUTPUT
        [INSERTED].[EmployeeAttendanceID] AS [ID]
        ,[T].[Description] AS [Key]
;
";
            /// <summary>
            /// Corrects clock-ins. The derived source finds stored events on the same register
            /// whose Description equals an incoming MatchingKey, limited to TypeID 1 or 7 and to
            /// events already linked to an attendance, and carries the incoming Date. Each linked
            /// attendance gets that Date as ClockIn and IsCorrected 1. Employee is not compared, so
            /// the link runs through register and description alone; if two source rows reach one
            /// attendance, MERGE raises an error.
            /// </summary>
            internal const string UPDATE_ATTENDANCES_IN =
@"MERGE INTO
    [Employee].[EmployeeAttendances] AS [E]
USING
 (
  SELECT Ev.[EmployeeAttendanceID]
   , [T].[Date]
   , Ev.TypeID
   , Ev.[Description]
  FROM [Employee].[EmployeeEvents] AS Ev
  INNER JOIN @EmployeeEvents AS [T] ON [T].[RegisterID] = Ev.[RegisterID]
   --AND [T].[EmployeeID] = Ev.[EmployeeID]
   AND [T].[MatchingKey] = Ev.[Description]
   AND [Ev].[TypeID] IN (1,7)
  WHERE Ev.[EmployeeAttendanceID] IS NOT NULL
 ) Ev
ON
    [E].[EmployeeAttendanceID] = Ev.[EmployeeAttendanceID]
WHEN MATCHED THEN
    UPDATE
        SET
        [ClockIn] = Ev.[Date]
        ,[IsCorrected] = 1
        ,[ModifiedOn] = GETUTCDATE()
        ,[ModifiedBy] = @ProcessID
    OUTPUT
        [DELETED].[EmployeeAttendanceID] AS [ID]
        , Ev.[Description] AS [Key]
  ;
";
            /// <summary>
            /// Mirrors UPDATE_ATTENDANCES_IN for clock-outs: stored events of TypeID 2 or 8 pick
            /// the attendance and its ClockOut takes the incoming Date, with IsCorrected set to 1.
            /// </summary>
            internal const string UPDATE_ATTENDANCES_OUT =
@"MERGE INTO
    [Employee].[EmployeeAttendances] AS [E]
USING
 (
  SELECT Ev.[EmployeeAttendanceID]
   , [T].[Date]
   , Ev.TypeID
   , Ev.[Description]
  FROM [Employee].[EmployeeEvents] AS Ev
  INNER JOIN @EmployeeEvents AS [T] ON [T].[RegisterID] = Ev.[RegisterID]
   --AND [T].[EmployeeID] = Ev.[EmployeeID]
   AND [T].[MatchingKey] = Ev.[Description]
   AND [Ev].[TypeID] IN (2,8)
  WHERE Ev.[EmployeeAttendanceID] IS NOT NULL
 ) Ev
ON
    
    [E].[EmployeeAttendanceID] = Ev.[EmployeeAttendanceID]
WHEN MATCHED THEN
    UPDATE
        SET
        [ClockOut] =  Ev.[Date] 
        ,[IsCorrected] = 1
        ,[ModifiedOn] = GETUTCDATE()
        ,[ModifiedBy] = @ProcessID
    OUTPUT
        [DELETED].[EmployeeAttendanceID] AS [ID]
        , Ev.[Description] AS [Key]
  ;
";
            /// <summary>
            /// Clears a clock-in without removing the attendance row: the attendance reached as in
            /// UPDATE_ATTENDANCES_IN, through stored events of TypeID 1 or 7, gets ClockIn set to
            /// NULL and IsCorrected set to 1.
            /// </summary>
            internal const string DELETE_ATTENDANCES_IN =
@"MERGE INTO
    [Employee].[EmployeeAttendances]
            AS[E]
USING
 (
  SELECT Ev.[EmployeeAttendanceID]
   , [T].[Date]
   , Ev.TypeID
   , Ev.[Description]
  FROM [Employee].[EmployeeEvents] AS Ev
  INNER JOIN @EmployeeEvents AS [T] ON[T].[RegisterID] = Ev.[RegisterID]
   --AND[T].[EmployeeID] = Ev.[EmployeeID]
    AND[T].[MatchingKey] = Ev.[Description]
  WHERE Ev.[EmployeeAttendanceID] IS NOT NULL
  AND Ev.[TypeID] IN (1,7)
 ) Ev
ON
    [E].[EmployeeAttendanceID] = Ev.[EmployeeAttendanceID]
WHEN MATCHED THEN
    UPDATE
        SET
        [ClockIn] = NULL
        ,[IsCorrected] = 1
        ,[ModifiedOn] = GETUTCDATE()
        ,[ModifiedBy] = @ProcessID
OUTPUT
[DELETED].[EmployeeAttendanceID] AS[ID]
        , Ev.[Description] AS[Key]
  ;
";
            /// <summary>
            /// Does the same as DELETE_ATTENDANCES_IN for clock-outs, setting ClockOut to NULL on
            /// attendances reached through stored events of TypeID 2 or 8.
            /// </summary>
            internal const string DELETE_ATTENDANCES_OUT =
@"MERGE INTO
    [Employee].[EmployeeAttendances]
            AS[E]
USING
 (
  SELECT Ev.[EmployeeAttendanceID]
   , [T].[Date]
   , Ev.TypeID
   , Ev.[Description]
  FROM [Employee].[EmployeeEvents] AS Ev
  INNER JOIN @EmployeeEvents AS [T] ON[T].[RegisterID] = Ev.[RegisterID]
   --AND[T].[EmployeeID] = Ev.[EmployeeID]
    AND[T].[MatchingKey] = Ev.[Description]
  WHERE Ev.[EmployeeAttendanceID] IS NOT NULL
  AND Ev.[TypeID] IN (2,8)
 ) Ev
ON
    [E].[EmployeeAttendanceID] = Ev.[EmployeeAttendanceID]
WHEN MATCHED THEN
    UPDATE
        SET
        [ClockOut] = NULL
        ,[IsCorrected] = 1
        ,[ModifiedOn] = GETUTCDATE()
        ,[ModifiedBy] = @ProcessID
OUTPUT
[DELETED].[EmployeeAttendanceID] AS[ID]
        , Ev.[Description] AS[Key]
  ;
";
            #endregion
        }

        internal static class EZPOSPARSER
        {
            #region COMMANDS

            /// <summary>
            /// Runs the stored procedure with four positional arguments, so their order must match
            /// the procedure's parameter list; the names here only bind the caller's values.
            /// </summary>
            internal const string EXECUTE =
@"EXEC [Parser].[PrepareTextOverlayData] @RegisterNumber, @Receipt, @Videodatetime, @CameraNumber";

            internal const string MERGE_TEXTOVERLAY =
@"SELECT TOP 1  @ID = [IdTextInformation]
FROM [ezCamera].[dbo].[TextInformation] WITH(NOLOCK)
WHERE [IdTextDate] = @Videodatetime
    AND [IdPos] = @RegisterGUID
    AND [CameraID] = @CameraNumber
    AND [Command] = 't'
    AND LEFT( LTRIM( [Message] ), 70 ) = LEFT( LTRIM( @Receipt ), 70 );

IF @ID IS NULL
BEGIN
    INSERT INTO [ezCamera].[dbo].[TextInformation] 
        (
            [IdTextDate]
            , [IdPos]
            , [CameraId]
            , [Message]
            , [Command]
            )
    VALUES
        (
            @Videodatetime
            , @RegisterGUID
            , @CameraNumber
            , @Receipt
            , 't'
        )
END
ELSE
BEGIN
    UPDATE [ezCamera].[dbo].[TextInformation]
    SET [Message] = @Receipt
    WHERE [IdTextInformation] = @ID
END;";

            internal const string MERGE_LOCAL_TEXTOVERLAY =
@"SELECT TOP 1  @ID = [IdTextInformation]
FROM [ezCamera].[dbo].[TextInformation] WITH(NOLOCK)
WHERE [IdTextDate] = @Videodatetime
    AND [IdPos] = @RegisterGUID
    AND [CameraID] = @CameraNumber
    AND [Command] = @Mode
    AND LEFT( LTRIM( [Message] ), 70 ) = LEFT( LTRIM( @Receipt ), 70 );

IF @ID IS NULL
BEGIN
    INSERT INTO [ezCamera].[dbo].[TextInformation] 
        (
            [IdTextDate]
            , [IdPos]
            , [CameraId]
            , [Message]
            , [Command]
            )
    VALUES
        (
            @Videodatetime
            , @RegisterGUID
            , @CameraNumber
            , @Receipt
            , @Mode
        )
END
ELSE
BEGIN
    UPDATE [ezCamera].[dbo].[TextInformation]
    SET [Message] = @Receipt
    WHERE [IdTextInformation] = @ID
END;
";

            #endregion
        }

        internal static class GENERAL
        {
            #region COMMANDS

            internal const string INSERT_EXCEPTION =
@"
INSERT INTO
	[SystemService].[Logs]
	(
		[RegisteredServiceID]
		, [IsError]
		, [Message]
        , [Source]
		, [StackTrace]
		, [CreatedBy]
	)
VALUES
(
	@RegisteredServiceID
	, 1
	, @Message
	, @Source
	, @StackTrace
	, @ProcessID
);
";

            /// <summary>
            /// Writes the same error row as INSERT_EXCEPTION plus a message's type, ID, location,
            /// device and body, so the failure is stored together with that message context.
            /// </summary>
            internal const string INSERT_EXCEPTION_AND_MESSAGE =
@"
INSERT INTO
	[SystemService].[Logs]
	(
		[RegisteredServiceID]
		, [IsError]
		, [Message]
        , [Source]
		, [StackTrace]
        , [MessageType]
	    , [MessageID]
	    , [LocationID]
	    , [DeviceID]
	    , [Body]
		, [CreatedBy]
	)
VALUES
(
	@RegisteredServiceID
	, 1
	, @Message
	, @Source
	, @StackTrace
    , @MessageType
	, @MessageID
	, @LocationID
	, @DeviceID
	, @Body
	, @ProcessID
);
";

            internal const string INSERT_MESSAGE_REFERENCES =
@"INSERT INTO
	[Service].[DataConnections]
	(
		[RawDataID]
        , [RawDataTable]
        , [ObjectID]
        , [BusinessDayKey]
		, [LocationID]
        , [ObjectTable]
        , [ParserType]
        , [RawDataCreatedOn]
        , [CreatedBy]
	)
SELECT
	[RawDataID]
    , [RawDataTable]
    , [ObjectID]
    , [BusinessDayKey]
	, [LocationID]
    , [ObjectTable]
    , [ParserType]
    , [RawDataCreatedOn]
    , @ProcessID
FROM
	@MessageReferences;";

            #endregion
        }

        internal static class LOCAL
        {
            #region COMMANDS

            /// <summary>
            /// Peeks at the oldest raw message whose Status is not 3010, treating NULL as 0, and
            /// returns its Type as Name. It pairs with UPDATE_PREPARSER_AS_UNKNOWN: once that marks
            /// a row 3010, this query passes over it to the next row instead of returning it again.
            /// </summary>
            internal const string SELECT_PREPARSER_TYPE =
@"SELECT TOP ( 1 )
    [INRawDataID] AS [ID]
    , [Type] AS [Name]
FROM
    [IN].[_RAWDATA] WITH(nolock)
WHERE
    ISNULL( [Status], 0 ) <> 3010
ORDER BY
    [INRawDataID] ASC;";

            /// <summary>
            /// Reads, without claiming it, the oldest raw message whose Status is NULL, 0 or 3012.
            /// LocalTime is CreatedOn shifted by the UTC column in minutes, so CreatedOn 14:00 with
            /// UTC -300 gives 09:00; UTC is an offset, not a timestamp, and UTCTime is the
            /// unshifted CreatedOn.
            /// </summary>
            internal const string SELECT_FIRST_MESSAGE =
@"SELECT TOP ( 1 )
    [INRawDataID] AS [ID]
	, [Data] AS [Body]
    , [UTC] AS [UTC]
    , [CreatedOn] AS [UTCTime]
    , [Type] AS [DataType]
    , [Source] AS [Source]
    , DATEADD( minute, [UTC], [CreatedOn] ) AS [LocalTime]
FROM
    [IN].[_RAWDATA] WITH(nolock)
WHERE 
    ISNULL( [Status], 0 ) IN (0, 3012)
ORDER BY
    [INRawDataID] ASC;";

            /// <summary>
            /// Marks one raw message with status 3010, the value SELECT_PREPARSER_TYPE skips.
            /// </summary>
            internal const string UPDATE_PREPARSER_AS_UNKNOWN =
@"UPDATE
    [IN].[_RAWDATA]
SET
    [Status] = 3010
WHERE
    [INRawDataID] = @ID;";

            /// <summary>
            /// Sets the status of one raw message and records which process set it.
            /// </summary>
            internal const string UPDATE_MESSAGE_STATUS =
@"UPDATE
    [IN].[_RAWDATA]
SET
    [Status] = @STATUS,
    [ProcessID] = @ProcessID
WHERE
    [INRawDataID] = @ID;";

            /// <summary>
            /// Returns the lowest-ID location whose Status is not 'N', in the same column shape as
            /// the LOCATIONS queries. Missing codes fall back to 'US', 'EN-US' and 'USD' and all
            /// codes are uppercased, so a stored 'en-gb' comes back as 'EN-GB'; Identification and
            /// TimezoneName are always empty strings here, and UTC is the location's own column
            /// with no timezone lookup.
            /// </summary>
            internal const string SELECT_LOCATION =
@"SELECT TOP( 1 )
    [LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , [BrandID]
    , [Name]
    , [DisplayAs] 
    , '' AS [Identification]
    , [UTC]
    , [Status]
    , UPPER( ISNULL( [CountryCode], 'US' ) ) AS [CountryCode]
    , UPPER( ISNULL( [LanguageCode], 'EN-US' ) ) AS [LanguageCode]
    , UPPER( ISNULL( [CurrencyCode], 'USD' ) ) AS [CurrencyCode]
    , '' AS [TimezoneName]
FROM
 [Location].[Locations] WITH(nolock)
WHERE
 [Status] <> 'N'
ORDER BY LocationID;";

            /// <summary>
            /// Returns the non-'N' controllers of the location SELECT_LOCATION picks, since the
            /// subquery repeats its TOP (1) ordered by LocationID. Unlike the CONTROLLERS queries,
            /// ModelID is not filtered here, so controllers of models 0, 10 and 100 are included.
            /// </summary>
            internal const string SELECT_CONTROLLERS =
@"    SELECT
 [ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [LocationID]
    , [ModelID]
    , [Name]
	, CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
FROM
 [Location].[Controllers] WITH(nolock)
   WHERE
        LocationID IN 
        (
            SELECT TOP (1) LocationID
            FROM
             [Location].[Locations] WITH(nolock)
            WHERE
             [Status] <> 'N'
            ORDER BY LocationID 
        )
    AND [Status] <> 'N';";

            internal const string SELECT_REGISTERS =
@"SELECT
        R.[RegisterID] AS [ID]
	    , R.[RegisterGUID] AS [GUID]
        , R.[ControllerID]	
        , R.[ModelID]
	    , R.[Name]
        , R.[Number]
	    , ISNULL(C.[Number], -1) as CameraNumber
        , ISNULL(C.[VideoHQ], 0) as VideoHQ
        , ISNULL(C.[VideoLQ], 0) as VideoLQ
        , ISNULL(R.[CameraID], -1) as CameraID
    FROM
	    [Register].[Registers] R WITH(nolock) 
    LEFT OUTER JOIN Camera.Cameras C WITH(nolock) ON R.CameraID = C.CameraID
    WHERE
	    R.[ControllerID] = @ID AND
	    R.[Status] <> 'N';";

            internal const string SELECT =
@"UPDATE
	[IN].[_RAWDATA]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[INRawDataID] AS [ID]
	, [DELETED].[Data] AS [Body]
    , [DELETED].[UTC] AS [UTC]
    , [DELETED].[CreatedOn] AS [UTCTime]
    , [DELETED].[Type] AS [DataType]
    , [DELETED].[Source] AS [Source]
    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]
WHERE
	[INRawDataID] IN
	(
		SELECT TOP( @Rows )
			[INRawDataID]
		FROM
			[IN].[_RAWDATA] WITH(nolock)
		WHERE
			ISNULL( [Status], 0 ) IN (0, 3012)
        ORDER BY
            [INRawDataID] ASC
	);";

            internal const string SELECT_REOPEN_CHECK =
@"
UPDATE
	[IN].[_RAWDATA]
SET
	[ProcessID] = @ProcessID
OUTPUT
    [DELETED].[INRawDataID] AS [ID]
	, [DELETED].[Data] AS [Body]
    , [DELETED].[UTC] AS [UTC]
    , [DELETED].[CreatedOn] AS [UTCTime]
    , [DELETED].[Type] AS [DataType]
    , [DELETED].[Source] AS [Source]
    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]
WHERE
     datediff(day, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0
     AND
     datediff(month, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0
     AND
     datediff(year, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0
     AND
     DATEADD( minute, [UTC], [CreatedOn] ) < @lastActionDate";

            internal const string SELECT_HISTORICAL_NOGND =
@"
UPDATE
	[IN].[_RAWDATA]
SET
	[ProcessID] = @ProcessID
OUTPUT
    [DELETED].[INRawDataID] AS [ID]
	, [DELETED].[Data] AS [Body]
    , [DELETED].[UTC] AS [UTC]
    , [DELETED].[CreatedOn] AS [UTCTime]
    , [DELETED].[Type] AS [DataType]
    , [DELETED].[Source] AS [Source]
    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]
WHERE
     ([Status] = 1 OR [Status] = 5)
     AND
     [Data] like '<SpyMessage%'
     AND
     DATEDIFF(hour, [CreatedOn], GETUTCDATE()) < @PastHours";

            /// <summary>
            /// Claims and returns only the newest Status 1 message, by CreatedOn, whose Data starts
            /// with this LIKE prefix; the subquery's TOP (1) with CreatedOn DESC picks it, and
            /// nothing is returned when no row qualifies.
            /// </summary>
            internal const string SELECT_LAST_GND =
@"
UPDATE
	[IN].[_RAWDATA]
SET
	[ProcessID] = @ProcessID
OUTPUT
    [DELETED].[INRawDataID] AS [ID]
	, [DELETED].[Data] AS [Body]
    , [DELETED].[UTC] AS [UTC]
    , [DELETED].[CreatedOn] AS [UTCTime]
    , [DELETED].[Type] AS [DataType]
    , [DELETED].[Source] AS [Source]
    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]
WHERE
	[INRawDataID] IN
	(
		SELECT TOP( 1 )
			[INRawDataID]
		FROM
			[IN].[_RAWDATA] WITH(nolock)
		WHERE
			[Status] = 1
        AND
            [Data] like '<GNDData>%'
        ORDER BY
            [CreatedOn] DESC
	);";

            internal const string SELECT_HISTORICAL_GND =
@"
UPDATE
	[IN].[_RAWDATA]
SET
	[ProcessID] = @ProcessID
OUTPUT
    [DELETED].[INRawDataID] AS [ID]
	, [DELETED].[Data] AS [Body]
    , [DELETED].[UTC] AS [UTC]
    , [DELETED].[CreatedOn] AS [UTCTime]
    , [DELETED].[Type] AS [DataType]
    , [DELETED].[Source] AS [Source]
    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]
WHERE
     ([Status] = 1 OR [Status] = 5)
     AND
     ([Data] like '<SpyMessage%' OR [Data] like '_<SpyMessage%')
     AND
     [CreatedOn] > @LastActionDate";

            internal const string __SELECT =
@"UPDATE
	[IN].[_RAWDATA]
SET
	[ProcessID] = @ProcessID
	, [Status] = 0
OUTPUT
    [DELETED].[INRawDataID] AS [ID]
	, [DELETED].[Data] AS [Body]
    , [DELETED].[UTC] AS [UTC]
    , [DELETED].[CreatedOn] AS [UTCTime]
    , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime]
WHERE
    --data like '%UserClockingAdjustmentNew%'
    data like '%CLOCK-IN%'
	--[INRawDataID] = 463;";

            internal const string UPDATE =
@"UPDATE
	[IN].[_RAWDATA]
SET
	[Status] = [M].[Status]
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[_RAWDATA] AS [T] WITH(nolock)
		INNER JOIN
			@Messages AS [M]
				ON [M].[ID] = [T].[INRawDataID];";

            /// <summary>
            /// Flags the keyed raw messages as sent. Keys equal to -1 are skipped, so a batch may
            /// carry -1 for entries that have no raw row.
            /// </summary>
            internal const string UPDATE_SENT =
@"UPDATE
	[IN].[_RAWDATA]
SET
	[IsSent] = 1
	, [ModifiedBy] = @ProcessID
	, [ModifiedOn] = GETUTCDATE()
FROM
	[IN].[_RAWDATA] AS [T] WITH(nolock)
		INNER JOIN
			@Keys AS [K]
				ON [K].[ID] = [T].[INRawDataID]
                WHERE [K].[ID] != -1;";

            /// <summary>
            /// Returns every unsent raw message that has a Status or ProcessID to its untouched
            /// state by clearing both and the modified stamp; a NULL Status reads as 0 in the claim
            /// queries, so these rows become claimable again.
            /// </summary>
            internal const string UPDATE_RADIANT_MESSAGES =
@"UPDATE
	[IN].[_RAWDATA]
SET
	[Status] = NULL
    , [ProcessID] = NULL
	, [ModifiedBy] = NULL
	, [ModifiedOn] = NULL
WHERE [IsSent] IS NULL 
    AND ( [ProcessID] IS NOT NULL 
        OR [Status] IS NOT NULL );";

            internal const string VERIFY_MESSAGES =
@"
IF EXISTS
(
    SELECT 1
    FROM
        [IN].[_RAWDATA] WTH(nolock)
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] IN ( 0, 1 )
        AND
        [IsSent] IS NULL
)
BEGIN
    UPDATE
        [IN].[_RAWDATA]
    SET
        [ProcessID] = NULL
        , [Status] = NULL
        , [ModifiedBy] = @ProcessID
        , [ModifiedOn] = GETUTCDATE()
    WHERE
        [ProcessID] IS NOT NULL
        AND
        [Status] IN ( 0, 1 )
        AND
        [IsSent] IS NULL
END
";

            #endregion
        }

        internal static class LOCATIONS
        {
            #region COMMANDS

            internal const string IDENTIFICATION_SELECT =
@"SELECT
                [LocationID] AS [ID]
                , [LocationGUID] AS [GUID]
                , [BrandID]
                , L.[Name]
                , L.[DisplayAs]
                --, L.[UTC]
                , ISNULL( ATZ.UTC, L.[UTC] ) AS [UTC]
                , [Status]
                , ISNULL ([Identification], '' ) AS [Identification]
                , UPPER ( ISNULL ([CountryCode], 'US' ) ) AS [CountryCode]
                , UPPER ( ISNULL ([LanguageCode], 'EN-US' ) ) AS [LanguageCode]
                , UPPER ( ISNULL ([CurrencyCode], 'USD' ) ) AS [CurrencyCode]
                , ATZ.[Name] AS [TimezoneName]
FROM 
        [Location].[Locations] L WITH (nolock) LEFT JOIN [Address].[Timezones] ATZ ON L.[TimezoneID] = ATZ.[TimezoneID]
WHERE
        [Status] <> 'N'
        AND 
        [Identification] LIKE @IdentificationPattern
   
ORDER BY
        [LocationID] ASC;";

            internal const string SELECT_BY_PARSER_TYPE =
@"SELECT
    [LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , [BrandID]
    , L.[Name]
    --, L.[UTC]
    , ISNULL( ATZ.UTC, L.[UTC] ) AS [UTC]
    , L.[DisplayAs]
    , [Status]
    , ISNULL( [Identification], '' ) AS [Identification]
    , UPPER( ISNULL( [CountryCode], 'US' ) ) AS [CountryCode]
    , UPPER( ISNULL( [LanguageCode], 'EN-US' ) ) AS [LanguageCode]
    , UPPER( ISNULL( [CurrencyCode], 'USD' ) ) AS [CurrencyCode]
    , ATZ.[Name] AS [TimezoneName]
FROM
	[Location].[Locations] L WITH (nolock) LEFT JOIN [Address].[Timezones] ATZ ON L.[TimezoneID] = ATZ.[TimezoneID]
WHERE
	[Status] <> 'N'
	AND
	[LocationID] IN
	(
		SELECT
			[C].[LocationID]
		FROM
			[Register].[Registers] AS [R] WITH(nolock)
				INNER JOIN
					[Location].[Controllers] AS [C] WITH(nolock)
						ON
							[R].[ControllerID] = [C].[ControllerID]
		WHERE
			[C].[Status] <> 'N'
			AND
			[C].[ModelID] NOT IN (0, 10, 100)
			AND
			--[R].[Status] = 'Y'
			--AND
			[R].[ModelID] =
			(
				SELECT
					[ModelID]
				FROM
					[Register].[Models] WITH(nolock)
				WHERE
					[Name] = @ParserName
			)
	)
ORDER BY
    [LocationID] ASC;";

            /// <summary>
            /// Returns the keyed locations that are not 'N' and have at least one controller with
            /// Status not 'N' and ModelID outside 0, 10 and 100, so a keyed location whose
            /// controllers are all excluded is left out.
            /// </summary>
            internal const string SELECT_BY_IDS =
@"SELECT
    [LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , [BrandID]
    , L.[Name]
    , L.[DisplayAs]
    --, L.[UTC]
    , ISNULL( ATZ.UTC, L.[UTC] ) AS [UTC]
    , [Status]
    , ISNULL( [Identification], '' ) AS [Identification]
    , UPPER( ISNULL( [CountryCode], 'US' ) ) AS [CountryCode]
    , UPPER( ISNULL( [LanguageCode], 'EN-US' ) ) AS [LanguageCode]
    , UPPER( ISNULL( [CurrencyCode], 'USD' ) ) AS [CurrencyCode]
    , ATZ.[Name] AS [TimezoneName]
FROM
	[Location].[Locations] L WITH (nolock) LEFT JOIN [Address].[Timezones] ATZ ON L.[TimezoneID] = ATZ.[TimezoneID]
WHERE
	[Status] <> 'N'
	AND
	[LocationID] IN ( SELECT [ID] FROM @Keys )
	AND
	[LocationID] IN
	(
		SELECT
			[LocationID] 
		FROM [Location].[Controllers] WITH(nolock)
		WHERE 
			[Status] <> 'N'
			AND
			[ModelID] NOT IN (0, 10, 100)
			AND
			[LocationID] IN ( SELECT [ID] FROM @Keys )
	)
ORDER BY
    [LocationID] ASC;";

            /// <summary>
            /// Upserts locations keyed on BrandID and Identification. A match sets Status to 'Y',
            /// and Name and DisplayAs take the source values when they differ; since &lt;&gt; with
            /// NULL on either side is not true, a NULL source value never overwrites and a NULL
            /// stored value is never filled. New rows get NEWID() for LocationGUID, AddressID 0,
            /// Status 'Y' and IsDataOnly and IsVideoOnly 0. OUTPUT returns ID and GUID for matched
            /// and inserted rows alike.
            /// </summary>
            internal const string MERGE =
@"
MERGE INTO
	[Location].[Locations] AS [L]
USING
	@Locations AS [T]
ON
	[L].[BrandID] = [T].[BrandID]
    AND
    [L].[Identification] = [T].[Identification]
    --AND
    --[L].[Status] = 'Y'
WHEN MATCHED THEN
	UPDATE
        SET
			[Status] = 'Y'
			, [ModifiedBy] = [L].[ModifiedBy],
            [Name] = CASE WHEN [T].[Name] <> [L].[Name] THEN [T].[Name]  ELSE [L].[Name] END,
            [DisplayAs] = CASE WHEN [T].[DisplayAs] <> [L].[DisplayAs] THEN [T].[DisplayAs] ELSE [L].[DisplayAs] END
WHEN NOT MATCHED THEN
	INSERT
	(
		[LocationGUID]
		, [BrandID]
        , [AddressID]
		, [Name]
		, [DisplayAs]
        , [Identification]
		, [UTC]
		, [Status]
		, [IsDataOnly]
		, [IsVideoOnly]
        , [CreatedBy]
	)
	VALUES
	(
		NEWID()
		, [T].[BrandID]
        , 0 -- UNDEFINED
		, [T].[Name]
		, [T].[DisplayAs]
        , [T].[Identification]
		, [T].[UTC]
		, 'Y'
		, 0
		, 0
        , @ProcessID
	)
OUTPUT
	INSERTED.[LocationID]
	, INSERTED.[LocationGUID]
	, INSERTED.[BrandID]
	, INSERTED.[Identification];
";
            /// <summary>
            /// Returns every location ID beside the SystemID read through a scalar database
            /// function, or 0 when it returns NULL. No filter is applied, so locations with Status
            /// 'N' are included.
            /// </summary>
            internal const string SYSTEMID =
@"SELECT
            L.[LocationID]
            , ISNULL([BRITEFEN].[Config].[VariableBigInt]('SYSTEM','SystemID'),0) AS SystemID
            FROM [EZ360Objects].[Location].[Locations] L";

            #endregion
        }

        internal static class LOCATION_DISCOUNTS
        {
            #region COMMANDS

            internal const string SELECT =
@"SELECT
	[LocationID]
	, [DiscountID]
FROM
	[Discount].[LocationDiscounts] AS [LD] WITH(nolock)
        INNER JOIN @Keys AS [T]
		    ON [LD].[LocationID] = [T].[ID];
--WHERE
--	[LocationID] IN
--	(
--		SELECT [ID] FROM @Keys
--	)";

            internal const string INSERT =
@"INSERT INTO
	[Discount].[LocationDiscounts]
	(
		[DiscountID]
		, [LocationID]
		, [CreatedBy]
	)
SELECT
	[T].[DiscountID]
	, [T].[LocationID]
	, @ProcessID
FROM
	@LocationDiscounts AS [T]
		LEFT JOIN
			[Discount].[LocationDiscounts] AS [LD] WITH(nolock)
				ON [LD].[DiscountID] = [T].[DiscountID]
					AND
					[LD].[LocationID] = [T].[LocationID]
WHERE
	[LD].[LocationDiscountID] IS NULL;";

            #endregion
        }

        internal static class LOCATION_PAYMENTS
        {
            #region COMMANDS

            /// <summary>
            /// Returns location-payment links for the keyed locations, with the same join and
            /// repeat behaviour as LOCATION_DISCOUNTS.SELECT.
            /// </summary>
            internal const string SELECT =
@"SELECT
	[LocationID]
	, [PaymentID]
FROM
	[Payment].[LocationPayments] AS [LD] WITH(nolock)
        INNER JOIN @Keys AS [T]
		    ON [LD].[LocationID] = [T].[ID];
--WHERE
--	[LocationID] IN
--	(
--		SELECT [ID] FROM @Keys
--	)";

            internal const string INSERT =
@"INSERT INTO
	[Payment].[LocationPayments]
	(
		[PaymentID]
		, [LocationID]
		, [CreatedBy]
	)
SELECT
	[T].[PaymentID]
	, [T].[LocationID]
	, @ProcessID
FROM
	@LocationPayments AS [T]
		LEFT JOIN
			[Payment].[LocationPayments] AS [LP] WITH(nolock)
				ON [LP].[PaymentID] = [T].[PaymentID]
					AND
					[LP].[LocationID] = [T].[LocationID]
WHERE
	[LP].[LocationPaymentID] IS NULL;";

            #endregion
        }

        internal static class LOCATION_PRODUCTS
        {
            #region COMMANDS

            /// <summary>
            /// Returns location-product links for the keyed locations through an inner join.
            /// </summary>
            internal const string SELECT =
@"
SELECT
	[LocationID]
	, [ProductID]
FROM
	[Product].[LocationProducts] AS [LP] WITH(nolock)
        INNER JOIN @Keys AS [T]
		    ON [LP].[LocationID] = [T].[ID];
";
            /// <summary>
            /// Adds only missing location-product pairs, using the same anti-join as
            /// LOCATION_DISCOUNTS.INSERT.
            /// </summary>
            internal const string INSERT =
@"
INSERT INTO
	[Product].[LocationProducts]
	(
		[ProductID]
		, [LocationID]
		, [CreatedBy]
	)
SELECT
	[T].[ProductID]
	, [T].[LocationID]
	, @ProcessID
FROM
	@LocationProducts AS [T]
		LEFT JOIN
			[Product].[LocationProducts] AS [LP] WITH(nolock)
				ON [LP].[ProductID] = [T].[ProductID]
					AND
					[LP].[LocationID] = [T].[LocationID]
WHERE
	[LP].[LocationProductID] IS NULL;
";

            #endregion
        }

        internal static class MANAGERS
        {
            #region COMMANDS

            /// <summary>
            /// Returns Status 'Y' managers, rows with IsManager = 1, at the keyed locations, in the
            /// same column shape as EMPLOYEES.SELECT.
            /// </summary>
            internal const string SELECT =
@"SELECT
                [LocationID]
                , [EmployeeID]
	            , [Number]
	            , [Name]
            FROM
	            [Employee].[Employees] WITH(nolock)
            WHERE
	            [Status] = 'Y'
	            AND
                [IsManager] = 1
                AND
	            [LocationID] IN
	            (
		            SELECT [ID] FROM @Keys
	            );";

            /// <summary>
            /// Unlike EMPLOYEES.MERGE, IsManager = 1 is part of the match, so a non-manager with
            /// the same Number at the location does not match and a separate manager row is
            /// inserted. A match only self-assigns ModifiedBy, so a stored manager's name is not
            /// refreshed; inserts set IsManager 1, LaborRate 0 and Status 'Y'.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	            [Employee].[Employees] AS [E]
            USING 
	            @Managers AS [T]
            ON
	            [E].[Number] = [T].[Number]
	            AND
	            [E].[LocationID] = [T].[LocationID]
                AND
                [E].[IsManager] = 1
            WHEN MATCHED THEN
	            UPDATE
                    SET [ModifiedBy] = [E].[ModifiedBy]
            WHEN NOT MATCHED THEN
	            INSERT 
                ( 
		            [LocationID]
                    , [Name]
                    , [Number]
                    , [DisplayAs]
                    , [LaborRate]
                    , [Status]
                    , [IsManager]
                    , [CreatedBy]
                )
	            VALUES 
                ( 
		            [T].[LocationID]
                    , UPPER( [T].[Name] )
                    , [T].[Number]
                    , [T].[Name]
                    , 0
                    , 'Y'
                    , 1
                    , @ProcessID
                )
            OUTPUT
	            INSERTED.[EmployeeID]
	            , INSERTED.[Number]
	            , INSERTED.[LocationID];
            ";

            #endregion
        }

        public static class NOTIFICATIONS
        {
            #region COMMANDS

            public const string AGENT_STATUS =
@"DECLARE
	@Temp table
	(
		[Result] varchar(255)
	);

INSERT INTO	@Temp ( [Result] )
EXEC [master].[dbo].[xp_servicecontrol] 'QUERYSTATE', 'SQLSERVERAGENT';

SET	@Result =
    (
        SELECT TOP( 1 )
            CAST( CASE WHEN [Result] = 'Running.' THEN 1 ELSE 0 END AS bit )
        FROM
            @Temp
    );";

            public const string DATA_TRANSFER_JOB =
@"
IF EXISTS
(
    SELECT 1
    FROM msdb.dbo.sysjobs AS sj 
        INNER JOIN [msdb].[dbo].[syscategories] AS sc ON sj.[category_id] = sc.[category_id]
    WHERE sj.name LIKE 'CDC.EZ360ARCHIVE_DataTransfer%' AND sj.enabled = 1
)
BEGIN
    SET @Result = 1
END
ELSE
BEGIN
    SET @Result = 0
END
;";

            public const string BROKER_STATUS =
@"SET @Result = 
    (
        SELECT TOP( 1 )
            [is_broker_enabled]
        FROM
            [master].[sys].[databases]
        WHERE
            [name] = PARSENAME( @Database, 1 )
    );";

            #endregion
        }

        internal static class PAYMENTS
        {
            #region COMMANDS

            /// <summary>
            /// Returns every payment type ordered by ID, with PaymentCategoryID aliased to
            /// CategoryID.
            /// </summary>
            internal const string SELECT =
@"SELECT
	[PaymentID] AS [ID]
    , [PaymentCategoryID] AS [CategoryID]
	, [Name]
    , [DisplayAs]
	--, [IsCreditCard]
	--, [IsCash]
FROM
	[Transaction].[Payments] WITH(nolock)
ORDER BY
	[PaymentID] ASC;";

            /// <summary>
            /// Returns the same rows and columns as SELECT.
            /// </summary>
            internal const string SELECT_ALL =
@"SELECT
	[PaymentID] AS [ID]
    , [PaymentCategoryID] AS [CategoryID]
	, [Name]
    , [DisplayAs]
FROM
	[Transaction].[Payments] WITH(nolock)
ORDER BY
	[PaymentID] ASC;";

            internal const string SELECT_BY_IDS =
@"SELECT
	[PaymentID] AS [ID]
    , [PaymentCategoryID] AS [CategoryID]
	, [Name]
    , [DisplayAs]
FROM
	[Transaction].[Payments] WITH(nolock)
WHERE
    [PaymentID] IN
	(
		SELECT [ID] FROM @Keys
	)
ORDER BY
	[PaymentID] ASC;";

            /// <summary>
            /// Matches payments on Name alone, so the CategoryID of a stored payment is never
            /// changed by this command. New rows store UPPER(Name), the source name as DisplayAs
            /// and the source CategoryID; the ModifiedBy self-assignment makes OUTPUT return
            /// matched PaymentIDs as well.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Transaction].[Payments] AS [P]
USING
	@Payments AS [T]
ON
	[P].[Name] = [T].[Name]
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = [P].[ModifiedBy]
WHEN NOT MATCHED THEN
	INSERT 
    (
		[Name]
		, [DisplayAs]
        , [PaymentCategoryID]
		, [CreatedBy]
	)
	VALUES
    (
		UPPER( [T].[Name] )
		, [T].[Name]
        , [T].[CategoryID]
		, @ProcessID
	)
OUTPUT
	INSERTED.[PaymentID]
	, INSERTED.[Name];";

            /// <summary>
            /// Returns the payment lines of one transaction with Amount, Change and Tip,
            /// PaymentOrder aliased to Order.
            /// </summary>
            internal const string SELECT_PAYMENT_ITEMS =
@"
SELECT
    [TransactionPaymentID] AS [ID]
	, [PaymentID]
	, [Amount]
	, [Change]
	, [Tip]
	, [PaymentOrder] AS [Order]
FROM
	[Transaction].[TransactionPayments] WITH(nolock)
WHERE
	[TransactionID] = @TransactionID;
";

            #endregion
        }

        internal static class PAYMENT_CATEGORIES
        {
            #region COMMANDS

            /// <summary>
            /// Returns payment categories ordered by ID with their IsCash and IsCreditCard flags.
            /// </summary>
            internal const string SELECT =
@"SELECT
	[PaymentCategoryID] AS [ID]
	, [Name]
	, [DisplayAs]
    , [IsCash]
	, [IsCreditCard]
FROM
	[Payment].[Categories] WITH(nolock)
ORDER BY
	[PaymentCategoryID] ASC;";

            #endregion
        }

        internal static class PRODUCTS
        {
            #region COMMANDS

            /// <summary>
            /// Returns the products linked to any keyed location, each once through the IN
            /// subquery, with NULL IsMealSet or IsModifier read as 0 and no set order. ProductID
            /// keeps its own name here, while SELECT_BY_LOCATIONS_IDS below aliases it to ID.
            /// </summary>
            internal const string SELECT =
@"
SELECT
	[ProductID]
	, [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [PLU]
	, [Name]
	, [DisplayAs]
	--, ISNULL( [IsUnit], 0 ) AS [IsUnit]
	--, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsModifier]
FROM
	[Product].[Products] WITH(nolock)
WHERE
	[ProductID] IN
	(
        SELECT
			[LP].[ProductID]
		FROM
			[Product].[LocationProducts] AS [LP] WITH(nolock)
				INNER JOIN @Keys AS [T]
					ON [LP].[LocationID] = [T].[ID]
	)
--ORDER BY
 --   [ProductID] ASC;";

            /// <summary>
            /// Runs the same filter as SELECT but returns ProductID as ID.
            /// </summary>
            internal const string SELECT_BY_LOCATIONS_IDS =
@"
SELECT
	[ProductID] AS [ID]
	, [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [PLU]
	, [Name]
	, [DisplayAs]
	--, ISNULL( [IsUnit], 0 ) AS [IsUnit]
	--, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsModifier]
FROM
	[Product].[Products] WITH(nolock)
WHERE
	[ProductID] IN
	(
        SELECT
			[LP].[ProductID]
		FROM
			[Product].[LocationProducts] AS [LP] WITH(nolock)
				INNER JOIN @Keys AS [T]
					ON [LP].[LocationID] = [T].[ID]
	)
--ORDER BY
 --   [ProductID] ASC;";

            internal const string SELECT_BY_IDS =
@"SELECT
	[ProductID] AS [ID]
	, [SubcategoryID]
    , [RegisterModelID]
    , [BrandID]
	, [PLU]
	, [Name]
	, [DisplayAs]
	--, ISNULL( [IsUnit], 0 ) AS [IsUnit]
	--, [IsDrink], 0
    , ISNULL( [IsMealSet], 0 ) AS [IsMealSet]
    , ISNULL( [IsModifier], 0 ) AS [IsModifier]
FROM
	[Product].[Products] WITH(nolock)
WHERE
	[ProductID] IN
	(
        SELECT [ID] FROM @Keys
	);";

            /// <summary>
            /// Matches products on PLU, SubCategoryID, RegisterModelID and BrandID plus IsMealSet
            /// and IsModifier with NULL read as 0, so one PLU can exist once per brand, model,
            /// subcategory and flag mix. A match stamps modifier and time and takes the source Name
            /// when it differs, written as given rather than uppercased, with the same NULL rule as
            /// LOCATIONS.MERGE. Inserts uppercase Name and keep DisplayAs from the source.
            /// </summary>
            internal const string MERGE =
@"
MERGE INTO
	[Product].[Products] AS [P]
USING 
	@Products AS [T]
ON
	[P].[PLU] = [T].[PLU]
    AND	
    [P].[SubCategoryID] = [T].[SubCategoryID]
    AND
    [P].[RegisterModelID] = [T].[RegisterModelID]
    AND
    [P].[BrandID] = [T].[BrandID]
    AND
    ISNULL( [P].[IsMealSet], 0 ) = ISNULL( [T].[IsMealSet], 0 )
    AND
    ISNULL( [P].[IsModifier], 0 ) = ISNULL( [T].[IsModifier], 0 )
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = @ProcessID
            , [ModifiedOn] = GETUTCDATE()
            , [Name] = CASE WHEN [T].[Name] <> [P].[Name] THEN [T].[Name] ELSE [P].[Name] END,
              [SubCategoryID] = CASE WHEN [T].[SubCategoryID] <> [P].[SubCategoryID] THEN [T].[SubCategoryID] ELSE [P].[SubCategoryID] END
WHEN NOT MATCHED THEN
	INSERT 
    ( 
		[SubcategoryID]
        , [RegisterModelID]
        , [BrandID]
        , [PLU]
		, [Name]
        , [DisplayAs]
        --, [IsUnit]
        , [IsMealSet]
        , [IsModifier]
        , [CreatedBy]
    )
	VALUES 
    ( 
		[T].[SubcategoryID]
        , [T].[RegisterModelID]
        , [T].[BrandID]
		, [T].[PLU]
        , UPPER( [T].[Name] )
        , [T].[DisplayAs]
        --, [T].[IsUnit]
        , [T].[IsMealSet]
        , [T].[IsModifier] 
        , @ProcessID
    )
OUTPUT
	[INSERTED].[ProductID]
	, [INSERTED].[PLU]
	, [INSERTED].[SubCategoryID]
    , [INSERTED].[RegisterModelID]
    , [INSERTED].[BrandID];
";
            /// <summary>
            /// Returns the product lines of one transaction with Amount, Quantity and Price,
            /// ProductOrder aliased to Order.
            /// </summary>
            internal const string SELECT_PRODUCT_ITEMS =
@"
SELECT
    [TransactionProductID] AS [ID]
	, [ProductID]
	, [Amount]
	, [Quantity]
	, [Price]
	, [ProductOrder] AS [Order]
FROM
	[Transaction].[TransactionProducts] WITH(nolock)
WHERE
	[TransactionID] = @TransactionID;
";
            #endregion
        }

        internal static class PRODUCT_CATEGORIES
        {
            #region COMMANDS

            /// <summary>
            /// Returns every product category with its BrandID, in no set order.
            /// </summary>
            internal const string SELECT =
@"SELECT
	[CategoryID]
    , [Name]
    , [BrandID]
FROM
	[Product].[Categories] WITH(nolock)";

            /// <summary>
            /// Matches categories on Name and BrandID, so one category name under two brands gives
            /// two rows. New rows store the uppercased name as Name and the source text as
            /// DisplayAs; matched rows self-assign ModifiedBy so OUTPUT returns their CategoryID.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Product].[Categories] AS [C]
USING 
	@Categories AS [T]
ON
	[C].[Name] = [T].[Name]
    AND
    [C].[BrandID] = [T].[BrandID]
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
	INSERT 
    ( 
        [Name]
        , [DisplayAs]
        , [BrandID]
        , [CreatedBy]
    )
	VALUES 
    ( 
        UPPER( [T].[Name] )
        , [T].[Name]
        , [T].[BrandID]
        , @ProcessID
    )
OUTPUT
	[INSERTED].[CategoryID]
	, [INSERTED].[Name]
    , [INSERTED].[BrandID];";
            #endregion
        }

        internal static class PRODUCT_SUBCATEGORIES
        {
            #region COMMANDS

            /// <summary>
            /// Returns every subcategory with its CategoryID, ordered by ID.
            /// </summary>
            internal const string SELECT =
@"SELECT
	[SubcategoryID]
    , [Name]
	, [CategoryID]
FROM
	[Product].[Subcategories] WITH(nolock)
ORDER BY
    [SubcategoryID] ASC;";

            /// <summary>
            /// Matches subcategories on Name within a CategoryID and otherwise follows
            /// PRODUCT_CATEGORIES.MERGE, inserting the uppercased name and returning SubcategoryID
            /// for matched and inserted rows.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Product].[Subcategories] AS [C]
USING 
	@Subcategories AS [T]
ON
	[C].[Name] = [T].[Name]
    AND	
    [C].[CategoryID] = [T].[CategoryID]
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
	INSERT 
    ( 
        [Name]
        , [DisplayAs]
        , [CategoryID]
        , [CreatedBy]
    )
	VALUES 
    ( 
        UPPER( [T].[Name] )
        , [T].[Name]
        , [T].[CategoryID]
        , @ProcessID
    )
OUTPUT
	[INSERTED].[SubcategoryID]
	, [INSERTED].[Name]
	, [INSERTED].[CategoryID];";

            #endregion
        }

        /// <summary>
        /// Each register SELECT here keeps only registers on controllers whose own Status and
        /// location Status are not 'N' and whose ModelID is not 0, 10 or 100, and its LEFT JOIN
        /// returns CameraNumber -1 and VideoHQ and VideoLQ 0 for registers without a camera.
        /// </summary>
        internal static class REGISTERS
        {
            #region COMMANDS

            /// <summary>
            /// Matches active registers by parser model under controllers of locations whose
            /// Identification fits the LIKE pattern.
            /// </summary>
            internal const string IDENTIFICATION_SELECT =
@"SELECT
    R.[RegisterID] AS [ID]
	, R.[RegisterGUID] AS [GUID]
    , R.[ControllerID]	
    , R.[ModelID]
	, R.[Name]
    , R.[Number]
	, ISNULL(C.[Number], -1) as CameraNumber
    , ISNULL(C.[VideoHQ], 0) as VideoHQ
    , ISNULL(C.[VideoLQ], 0) as VideoLQ
FROM
	[Register].[Registers] R WITH(nolock) 
LEFT OUTER JOIN Camera.Cameras C WITH(nolock) ON R.CameraID = C.CameraID
WHERE
    R.[Status] <> 'N'
    AND
    R.[ModelID] IN
	(
		SELECT
			[ModelID]
		FROM
			[Register].[Models] WITH(nolock)
		WHERE
			[Name] = @ParserName
	)
AND
    R.[ControllerID] IN
    (
        SELECT
            [ControllerID]
        FROM
            [Location].[Controllers] AS [C] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [C].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Identification] LIKE @IdentificationPattern 
			AND [L].[Status] <> 'N'
			AND [C].[Status] <> 'N'
			AND [C].[ModelID] NOT IN (0, 10, 100)
        GROUP BY [ControllerID]
    )";
            internal const string SELECT_BY_PARSER_NAME =
@"SELECT
    R.[RegisterID] AS [ID]
	, R.[RegisterGUID] AS [GUID]
    , R.[ControllerID]	
    , R.[ModelID]
	, R.[Name]
    , R.[Number]
	, ISNULL(C.[Number], -1) as CameraNumber
    , ISNULL(C.[VideoHQ], 0) as VideoHQ
    , ISNULL(C.[VideoLQ], 0) as VideoLQ
FROM
	[Register].[Registers] R WITH(nolock) 
LEFT OUTER JOIN Camera.Cameras C WITH(nolock) ON R.CameraID = C.CameraID
WHERE
	R.[Status] <> 'N'
	AND
	R.[ModelID] IN
	(
		SELECT
			[ModelID]
		FROM
			[Register].[Models] WITH(nolock)
		WHERE
			[Name] = @ParserName
	)
    AND
	R.[ControllerID] IN
	(
        SELECT
            [ControllerID]
        FROM
            [Location].[Controllers] AS [C] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [C].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Status] <> 'N'
			AND [C].[Status] <> 'N'
			AND [C].[ModelID] NOT IN (0, 10, 100)
        GROUP BY [ControllerID]
	);";

            /// <summary>
            /// Returns the keyed registers on usable controllers; register Status and model are not
            /// checked, so a keyed register with Status 'N' is still returned.
            /// </summary>
            internal const string SELECT_BY_IDS =
@"SELECT
    R.[RegisterID] AS [ID]
	, R.[RegisterGUID] AS [GUID]
    , R.[ControllerID]	
    , R.[ModelID]
	, R.[Name]
    , R.[Number]
	, ISNULL(C.[Number], -1) as CameraNumber
    , ISNULL(C.[VideoHQ], 0) as VideoHQ
    , ISNULL(C.[VideoLQ], 0) as VideoLQ
FROM
	[Register].[Registers] R WITH(nolock)
LEFT OUTER JOIN Camera.Cameras C WITH(nolock) ON R.CameraID = C.CameraID
WHERE
    R.[RegisterID] IN
    (
        SELECT [ID] FROM @Keys
    )
    AND
    R.[ControllerID] IN
	(
        SELECT
            [ControllerID]
        FROM
            [Location].[Controllers] AS [C] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [C].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Status] <> 'N'
			AND [C].[Status] <> 'N'
			AND [C].[ModelID] NOT IN (0, 10, 100)
        GROUP BY [ControllerID]
	);";

            /// <summary>
            /// Upserts registers keyed on Number, ControllerID and ModelID, setting Status back to
            /// 'Y' on a match. Name and DisplayAs are refreshed only while the stored ModifiedBy is
            /// NULL, 0 or 1: a register with ModifiedBy 1 takes the source name, one with
            /// ModifiedBy 57 keeps its own, and this command never changes ModifiedBy. New rows get
            /// NEWID() for RegisterGUID, RevenueID 0, ViewID 1, the uppercased name as DisplayAs
            /// and CreatedOn in UTC.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Register].[Registers] AS [R]
USING
	@Registers AS [T]
ON
	[R].[Number] = [T].[Number]
	AND
	[R].[ControllerID] = [T].[ControllerID]
    AND
    [R].[ModelID] = [T].[ModelID]
WHEN MATCHED THEN
	UPDATE
        SET
			[Status] = 'Y'
			, [ModifiedBy] = [R].[ModifiedBy]
            , [Name] = CASE WHEN ISNULL( [R].[ModifiedBy], 0 ) <= 1 THEN [T].[Name] ELSE [R].[Name] END
            , [DisplayAs] = CASE WHEN ISNULL( [R].[ModifiedBy], 0 ) <= 1 THEN UPPER( [T].[Name] ) ELSE [R].[DisplayAs] END
WHEN NOT MATCHED THEN
	INSERT
	(
		[RegisterGUID]
		, [ModelID]
        , [ControllerID]
		, [RevenueID]
		, [ViewID]
		, [Name]
		, [DisplayAs]
        , [Number]
		, [Status]
        , [CreatedBy]
        , [CreatedOn]
	)
	VALUES
	(
		NEWID()
		, [T].[ModelID]
        , [T].[ControllerID]
		, 0 -- UNDEFINED
		, 1 -- GENERAL
		, [T].[Name]
		, UPPER( [T].[Name] )
		, [T].[Number]
		, 'Y'
        , @ProcessID
        ,GETUTCDATE()
	)
OUTPUT
	INSERTED.[RegisterID]
	, INSERTED.[RegisterGUID]
	, INSERTED.[Number]
    , INSERTED.[ControllerID];";

            #endregion
        }

        internal static class REGISTER_MODELS
        {
            #region COMMANDS

            /// <summary>
            /// Returns every register model as ID and Name, in no set order.
            /// </summary>
            internal const string SELECT =
@"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Register].[Models] with(nolock);";

            #endregion
        }

        internal static class REGISTRATION
        {
            #region COMMANDS

            internal const string GET_SERVICE_ID =
@"
DECLARE
	@TempData table ( [ServiceID] bigint );

MERGE
	[SystemService].[Services] AS [P]
USING
(
	SELECT
		@Name AS [Name]
		, @Version AS [Version]
		, @ProcessID AS [ProcessID]
) AS [T]
ON
	[P].[Name] = [T].[Name]
	AND
	[P].[Version] = [T].[Version]
WHEN MATCHED THEN
	UPDATE
		SET
			[ModifiedBy] = [T].[ProcessID]
			, [ModifiedOn] = GETUTCDATE()
WHEN NOT MATCHED THEN
	INSERT
	(
		[Name]
		, [Version]
		, [CreatedOn]
		, [CreatedBy]
	)
	VALUES
	(
		[Name]
		, [Version]
		, GETUTCDATE()
		, [ProcessID]
	)
OUTPUT
	CASE
		WHEN $ACTION = 'INSERT' THEN [INSERTED].[ServiceID]
	    WHEN $ACTION = 'UPDATE' THEN [DELETED].[ServiceID]
		ELSE 0
	END
INTO
	@TempData;

SET @ServiceID = ( SELECT [ServiceID] FROM @TempData );
";

            internal const string REGISTER =
@"
DECLARE
	@TempData table ( [RegisteredServiceID] bigint );

MERGE
	[SystemService].[RegisteredServices] AS [P]
USING
(
	SELECT
		@ProcessID AS [ProcessID]
		, @ServiceID AS [ServiceID]
		, @SourceIP AS [SourceIP]
        , @SupportedType AS [SupportedType]
		, @SupportedMessages AS [SupportedMessages]
		, @TimeInterval AS [TimeInterval]
) AS [T]
ON
	[P].[ProcessID] = [T].[ProcessID]
    AND
    [P].[ServiceID] = [T].[ServiceID]
WHEN MATCHED THEN
	UPDATE
		SET
			[SourceIP] = [T].[SourceIP]
			, [TimeInterval] = [T].[TimeInterval]
            , [IsActive] = 1
            , [ModifiedOn] = GETUTCDATE()
            , [ModifiedBy] = [T].[ProcessID]
WHEN NOT MATCHED THEN
	INSERT
	(
		[ServiceID]
		, [ProcessID]
		, [SourceIP]
		, [TimeInterval]
		, [IsActive]
		, [CreatedOn]
		, [CreatedBy]
	)
	VALUES
	(
		[T].[ServiceID]
		, [T].[ProcessID]
		, [T].[SourceIP]
		, [T].[TimeInterval]
		, 1
		, GETUTCDATE()
		, [T].[ProcessID]
	)
OUTPUT
	CASE
		WHEN $ACTION = 'INSERT' THEN [INSERTED].[RegisteredServiceID]
	    WHEN $ACTION = 'UPDATE' THEN [DELETED].[RegisteredServiceID]
		ELSE 0
	END
INTO
	@TempData;

SET @RegisteredServiceID = ( SELECT [RegisteredServiceID] FROM @TempData );
";

            /// <summary>
            /// Marks the registration for this ProcessID and ServiceID inactive; the row stays, so
            /// a later REGISTER with the same pair reactivates it.
            /// </summary>
            internal const string UNREGISTER =
@"
UPDATE
	[SystemService].[RegisteredServices]
SET
	[IsActive] = 0
	, [ModifiedOn] = GETUTCDATE()
	, [ModifiedBy] = @ProcessID
WHERE
	[ProcessID] = @ProcessID
    AND
    [ServiceID] = @ServiceID;
";

            /// <summary>
            /// Refreshes LastActive in UTC on the registration row; nothing changes when no row has
            /// this ProcessID and ServiceID.
            /// </summary>
            internal const string UPDATE_LAST_ACTIVE =
@"
UPDATE
	[SystemService].[RegisteredServices]
SET
	[LastActive] = GETUTCDATE()
WHERE
	[ProcessID] = @ProcessID
    AND
    [ServiceID] = @ServiceID;
";

            #endregion
        }

        internal static class REPORTS
        {
            #region COMMANDS

            internal const string MERGE =
@"MERGE INTO
				[Register].[Reports] AS [R]
			USING
				@Reports AS [X]
			ON
                [R].[Key] = [X].[Key]
                AND
                [R].[Number] = [X].[Number]
                AND
				[R].[BusinessDayKey] = [X].[BusinessDayKey]
				AND
				[R].[LocationID] = [X].[LocationID]
			    AND
			    [R].[RegisterID] = [X].[RegisterID]
			    AND
			    [R].[ReportTypeID] = [X].[ReportTypeID]
			WHEN MATCHED THEN
				UPDATE
					SET
			           [EmployeeID] = [X].[EmployeeID]
			            , [OriginalID] = [X].[OriginalID]
			            , [VideoDateTime] = [X].[VideoDateTime]
			            , [ModifiedBy] = @ProcessID
			            , [ModifiedOn] = GETUTCDATE()
			WHEN NOT MATCHED THEN
				INSERT
				(
					[BusinessDayKey]
					, [LocationID]
					, [RegisterID]
					, [ReportTypeID]
					, [Date]
					, [BusinessTimeKey]
					, [BusinessTimeExtKey]
					, [Key]
					, [Description]
			        , [Number]
			        , [EmployeeID]
					, [ManagerID]
			        , [OriginalID]
                    , [VideoDateTime]
                    , [ModifiedBy]         
				)
				VALUES
				(
					[BusinessDayKey]
					, [LocationID]
					, [RegisterID]
					, [ReportTypeID]
					, [Date]
					, [BusinessTimeKey]
					, [BusinessTimeExtKey]
					, [Key]
					, [Description]
			        , [Number]
			        , [EmployeeID]
					, [ManagerID]
			        , [OriginalID]
                    , [VideoDateTime]
					, @ProcessID   

				)
			OUTPUT
				[INSERTED].[ReportID]
				, [INSERTED].[BusinessDayKey]
			    , [INSERTED].[BusinessTimeKey]
				, [INSERTED].[BusinessTimeExtKey]
				, [INSERTED].[LocationID]
				, [INSERTED].[RegisterID]
				, [INSERTED].[Key]
				, [INSERTED].[ReportTypeID]
			    , [INSERTED].[Number]
			    , CAST( (
			        CASE
				        WHEN $ACTION = 'INSERT' THEN 1
				        WHEN $ACTION = 'UPDATE' THEN 0
				        ELSE 0
			        END
			    ) AS bit ) AS [IsNew];";

            /// <summary>
            /// Upserts report bodies keyed on BusinessDayKey and ReportID; a resent body replaces
            /// the stored one, and ModifiedOn uses GETDATE, the server's local time.
            /// </summary>
            internal const string MERGE_RECEIPTS =
@"MERGE INTO
				[Register].[ReportContents] AS [RR]
			USING
				@Receipts AS [R]
			ON
			    [RR].[BusinessDayKey] = [R].[BusinessDayKey]
			    AND
				[RR].[ReportID] = [R].[ReportID]
			WHEN MATCHED THEN
				UPDATE
					SET
						[Body] = [R].[Body]
						, [ModifiedOn] = GETDATE()
						, [ModifiedBy] = @ProcessID
			            , [BusinessDayKey] = [R].[BusinessDayKey]
			WHEN NOT MATCHED THEN
				INSERT
				(
					[ReportID]
					, [Body]
					, [CreatedBy]
			        , [BusinessDayKey]
				)
				VALUES
				(
					[ReportID]
					, [Body]
					, @ProcessID
			        , [BusinessDayKey]
				);";

            const string SELECT_TYPES =
@"
SELECT
    [ReportTypelID] AS [ID]
    , [Name]
FROM
    [Register].[ReportTypes] with(nolock);";

            #endregion
        }

        internal static class REPORT_TYPES
        {
            #region COMMANDS

            /// <summary>
            /// Returns every report type with its RegisterModelID, ordered by ID.
            /// </summary>
            internal const string SELECT =
@"SELECT
	[ReportTypeID] AS [ID]
    , [RegisterModelID]
	, [Name]
    , [DisplayAs]
FROM
	[Register].[ReportTypes] WITH(nolock)
ORDER BY
    [ReportTypeID] ASC;";

            internal const string MERGE =
@"MERGE INTO
	[Register].[ReportTypes] AS [T]
USING
	@ReportTypes AS [X]
ON
	[T].[Name] = [X].[Name]
    AND
    [T].[RegisterModelID] = [X].[RegisterModelID]
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = @ProcessID
WHEN NOT MATCHED THEN
	INSERT 
    (
        [RegisterModelID]
		, [Name]
		, [DisplayAs]
		, [CreatedBy]
	)
	VALUES
    (
        [RegisterModelID]
		, [Name]
		, [Name]
		, @ProcessID
	)
OUTPUT
	INSERTED.[ReportTypeID]
	, INSERTED.[Name]
    , INSERTED.[RegisterModelID];";

            #endregion
        }

        internal static class SENSOR_MODELS
        {
            #region COMMANDS

            /// <summary>
            /// Returns every sensor model as ID and Name, in no set order.
            /// </summary>
            internal const string SELECT =
@"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Sensor].[Models] with(nolock);";

            #endregion
        }

        internal static class TAXES
        {
            #region COMMANDS

            /// <summary>
            /// Returns the tax lines of one transaction, TaxOrder aliased to Order.
            /// </summary>
            internal const string SELECT_TAX_ITEMS =
@"
SELECT
    [TransactionTaxID] AS [ID]
	, [TaxID]
	, [Amount]
	, [TaxOrder] AS [Order]
FROM
	[Transaction].[TransactionTaxes] WITH(nolock)
WHERE
	[TransactionID] = @TransactionID;
";

            #endregion
        }

        internal static class TAX_TYPES
        {
            #region COMMANDS

            /// <summary>
            /// Returns tax types as ID and Name only; SELECT_ALL below adds DisplayAs.
            /// </summary>
            internal const string SELECT =
@"SELECT
	[TaxID] AS [ID]
	, [Name]
FROM
	[Transaction].[Taxes] WITH(nolock)
ORDER BY
    [TaxID] ASC;";

            internal const string SELECT_ALL =
@"SELECT
	[TaxID] AS [ID]
	, [Name]
    , [DisplayAs]
FROM
	[Transaction].[Taxes] WITH(nolock)
ORDER BY
    [TaxID] ASC;";

            internal const string SELECT_BY_IDS =
@"SELECT
	[TaxID] AS [ID]
	, [Name]
    , [DisplayAs]
FROM
	[Transaction].[Taxes] WITH(nolock)
WHERE
    [TaxID] IN
	(
		SELECT [ID] FROM @Keys
	)
ORDER BY
    [TaxID] ASC;";

            /// <summary>
            /// Matches taxes on Name only; new rows store the uppercased name with the source text
            /// as DisplayAs, and matched rows self-assign ModifiedBy so OUTPUT returns their TaxID.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Transaction].[Taxes] AS [T]
USING
    @Taxes AS [X]
ON
	[T].[Name] = [X].[Name]
WHEN MATCHED THEN
	UPDATE
        SET [ModifiedBy] = [T].[ModifiedBy]
WHEN NOT MATCHED THEN
	INSERT 
    (
		[Name]
		, [DisplayAs]
		, [CreatedBy]
	)
	VALUES
    (
		UPPER( [X].[Name] )
		, [X].[Name]
		, @ProcessID
	)
OUTPUT
	INSERTED.[TaxID]
	, INSERTED.[Name];";

            #endregion
        }

        internal static class TIME_CLOCKS
        {
            #region COMMANDS

            /// <summary>
            /// Records clock-ins: a row matches on employee, business day, register, ClockIn equal
            /// to the source Time and Description, so the same punch sent twice is stored once. New
            /// rows carry ClockIn only and ClockOut is not set here. OUTPUT returns the attendance
            /// ID and key columns for inserted and matched rows.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Employee].[EmployeeAttendances] AS [E]
USING
	@Timeclocks AS [T]
ON
    [E].[EmployeeID] = [T].[EmployeeID]
    AND
	[E].[BusinessDayKey] = [T].[BusinessDayKey]
	AND
    [E].[RegisterID] = [T].[RegisterID]
    AND
    [E].[ClockIn] = [T].[Time]
    AND
    [E].[Description] = [T].[Description]
WHEN MATCHED THEN
	UPDATE
		SET
        [ModifiedOn] = GETUTCDATE()
        , [ModifiedBy] = @ProcessID
WHEN NOT MATCHED THEN
	INSERT 
    ( 
		[BusinessDayKey]
        , [EmployeeID]
        , [ClockIn]
        , [RegisterID]
        , [Description]
        , [CreatedOn]
        , [CreatedBy]
        , [IsManualIn]
        , [IsManualOut]
    )
	VALUES
    (
		[BusinessDayKey]
        , [EmployeeID]
        , [Time]
        , [RegisterID]
        , [Description]
        , GETUTCDATE()
        , @ProcessID
        , 0
        , 0
    )
    OUTPUT
        [INSERTED].[EmployeeAttendanceID]
				, [INSERTED].[BusinessDayKey]
			    , [INSERTED].[EmployeeID]
				, [INSERTED].[ClockIn]
				, [INSERTED].[RegisterID]
				, [INSERTED].[Description]




;";

            /// <summary>
            /// Stores attendances whose clock-in and clock-out are both known. The match uses
            /// employee, register and ClockIn and ignores business day and Description, so a pair
            /// whose ClockIn is already stored updates that row's ClockOut, and assigning ClockIn
            /// to itself leaves it unchanged. Unmatched pairs are inserted complete, with both
            /// manual flags 0.
            /// </summary>
            internal const string MERGE_FILLED =
@"MERGE INTO
	[Employee].[EmployeeAttendances] AS [E]
USING
	@Timeclocks AS [T]
ON
    [E].[EmployeeID] = [T].[EmployeeID]
	AND
    [E].[RegisterID] = [T].[RegisterID]
    AND
    [E].[ClockIn] = [T].[ClockIn]
WHEN MATCHED THEN
	UPDATE
		SET
        [ModifiedOn] = GETUTCDATE()
        , [ModifiedBy] = @ProcessID
        , [ClockOut] = [T].[ClockOut]
        , [ClockIn] = [T].[ClockIn]    
WHEN NOT MATCHED THEN
	INSERT 
    ( 
		[BusinessDayKey]
        , [EmployeeID]
        , [ClockIn]
        , [ClockOut]
        , [RegisterID]
        , [Description]
        , [CreatedOn]
        , [CreatedBy]
        , [IsManualIn]
        , [IsManualOut]
    )
	VALUES
    (
		[BusinessDayKey]
        , [EmployeeID]
        , [ClockIn]
        , [ClockOut]
        , [RegisterID]
        , [Description]
        , GETUTCDATE()
        , @ProcessID
        , 0
        , 0
    )
    OUTPUT
        [INSERTED].[EmployeeAttendanceID]
				, [INSERTED].[BusinessDayKey]
			    , [INSERTED].[EmployeeID]
				, [INSERTED].[ClockIn]
				, [INSERTED].[RegisterID]
				, [INSERTED].[Description];";

            internal const string UPDATE =
@"UPDATE EA
SET ClockOut = T.[Time]
	,[ModifiedBy] = @ProcessID
	,[ModifiedOn] = GETUTCDATE()
OUTPUT [INSERTED].[EmployeeAttendanceID]
	, [INSERTED].[BusinessDayKey]
	, [INSERTED].[EmployeeID]
	, [INSERTED].[ClockIn]
	, [INSERTED].[RegisterID]
	, [INSERTED].[Description]
FROM [Employee].[EmployeeAttendances] EA
INNER JOIN ( 
	SELECT T.[Time]
		, MIN( M.EmployeeAttendanceID ) AS EmployeeAttendanceID
	FROM @Timeclocks T
	INNER JOIN [Employee].[EmployeeAttendances] M
	ON T.EmployeeID = M.EmployeeID
               --AND T.RegisterID = M.RegisterID
	WHERE M.ClockIn IS NOT NULL
	AND M.ClockOut IS NULL
	AND M.ClockIn < T.[Time]
	AND DATEDIFF( hour, M.ClockIn, T.[Time] ) < 24
	GROUP BY T.[Time], T.EmployeeID
) T 
ON EA.EmployeeAttendanceID = T.EmployeeAttendanceID";
            /// <summary>
            /// Works like UPDATE but chooses the attendance by Description instead of openness: the
            /// lowest attendance ID of that employee with a ClockIn and the same Description gets
            /// ClockOut set to Time, even when it already has a ClockOut or its ClockIn is later
            /// than Time.
            /// </summary>
            internal const string UPDATE_BY_DESCRIPTION =
@"UPDATE EA
SET ClockOut = T.[Time]
   ,[ModifiedBy] = @ProcessID
   ,[ModifiedOn] = GETUTCDATE()
OUTPUT [INSERTED].[EmployeeAttendanceID]
	, [INSERTED].[BusinessDayKey]
	, [INSERTED].[EmployeeID]
	, [INSERTED].[ClockIn]
	, [INSERTED].[RegisterID]
	, [INSERTED].[Description]
FROM [Employee].[EmployeeAttendances] EA
INNER JOIN ( 
	SELECT T.[Time]
		, MIN( M.EmployeeAttendanceID ) AS EmployeeAttendanceID
	FROM @Timeclocks T
    INNER JOIN [Employee].[EmployeeAttendances] M
    ON T.EmployeeID = M.EmployeeID
    WHERE M.ClockIn IS NOT NULL
              --AND M.ClockOut IS NULL
              --AND M.ClockIn < T.[Time]
              --AND DATEDIFF( hour, M.ClockIn, T.[Time] ) < 24
    AND T.[Description] = M.[Description]
    GROUP BY T.[Time], T.EmployeeID
) T 
ON EA.EmployeeAttendanceID = T.EmployeeAttendanceID";
            #endregion
        }

        internal static class TRANSACTIONS
        {
            #region COMMANDS

            /// <summary>
            /// Upserts transactions on the same six-column key as CASH_OPERATIONS.MERGE. A match
            /// overwrites EmployeeID, every flag and amount, OriginalID, ParentTransactionID and
            /// VideoDateTime with the source values but never Date, BusinessTimeKey or
            /// BusinessTimeExtKey, which keep what the insert wrote. OUTPUT returns TransactionID
            /// with IsNew, 1 for an insert and 0 for an update, which separates fresh transactions
            /// from resent ones.
            /// </summary>
            internal const string MERGE =
@"MERGE INTO
	[Transaction].[Transactions] AS [T]
USING
	@Transactions AS [X]
ON
	[T].[BusinessDayKey] = [X].[BusinessDayKey]
	AND
	[T].[LocationID] = [X].[LocationID]
    AND
    [T].[RegisterID] = [X].[RegisterID]
    AND
    [T].[UniqueKey] = [X].[UniqueKey]
    AND
    [T].[TypeID] = [X].[TypeID]
    AND
    [T].[Number] = [X].[Number]
WHEN MATCHED THEN
	UPDATE
		SET
           [EmployeeID] = [X].[EmployeeID]
            , [IsVoid] = [X].[IsVoid]
            , [IsRefund] = [X].[IsRefund]
            , [IsCorrected] = [X].[IsCorrected]
            , [IsCustomerSale] = [X].[IsCustomerSale]
            , [IsSuspiciousSystem] = [X].[IsSuspiciousSystem]
            , [SuspiciousFactor] = [X].[SuspiciousFactor]
		    , [Gross] = [X].[Gross]
		    , [Net] = [X].[Net]
		    , [Tax] = [X].[Tax]
            , [Discount] = [X].[Discount]
            , [EmployeeMealCount] = [X].[EmployeeMealCount]
            , [EmployeeMealValue] = [X].[EmployeeMealValue]
            , [CorrectedProductsValue] = [X].[CorrectedProductsValue]
            , [OriginalID] = [X].[OriginalID]
            , [ParentTransactionID] = [X].[ParentTransactionID]
            , [VideoDateTime] = [X].[VideoDateTime]
            , [ModifiedBy] = @ProcessID
            , [ModifiedOn] = GETUTCDATE()
WHEN NOT MATCHED THEN
	INSERT
	(
		[LocationID]
		, [RegisterID]
		, [EmployeeID]
		, [TypeID]
		, [Date]
		, [BusinessDayKey]
		, [BusinessTimeKey]
		, [BusinessTimeExtKey]
		, [Number]
        , [IsVoid]
        , [IsRefund]
        , [IsCorrected]
        , [IsCustomerSale]
        , [IsSuspiciousSystem]
        , [SuspiciousFactor]
		, [Gross]
		, [Net]
		, [Tax]
		, [Discount]
        , [EmployeeMealCount]
        , [EmployeeMealValue]
        , [CorrectedProductsValue]
        , [UniqueKey]
        , [OriginalID]
        , [ParentTransactionID]
		, [VideoDateTime]
        , [CreatedBy]
	)
	VALUES
	(
		[LocationID]
		, [RegisterID]
		, [EmployeeID]
		, [TypeID]
		, [Date]
		, [BusinessDayKey]
		, [BusinessTimeKey]
		, [BusinessTimeExtKey]
		, [Number]
        , [IsVoid]
        , [IsRefund]
        , [IsCorrected]
        , [IsCustomerSale]
        , [IsSuspiciousSystem]
        , [SuspiciousFactor]
		, [Gross]
		, [Net]
		, [Tax]
		, [Discount]
        , [EmployeeMealCount]
        , [EmployeeMealValue]
        , [CorrectedProductsValue]
        , [UniqueKey]
        , [OriginalID]
        , [ParentTransactionID]
        , [VideoDateTime]
		, @ProcessID
	)
OUTPUT
	[INSERTED].[TransactionID]
	, [INSERTED].[BusinessDayKey]
    , [INSERTED].[BusinessTimeKey]
	, [INSERTED].[BusinessTimeExtKey]
	, [INSERTED].[LocationID]
	, [INSERTED].[RegisterID]
	, [INSERTED].[UniqueKey]
	, [INSERTED].[TypeID]
--    , CAST([INSERTED].[Number] AS varchar(50)) AS [Number]
    , [INSERTED].[Number]
    , CAST( (
        CASE
	        WHEN $ACTION = 'INSERT' THEN 1
	        WHEN $ACTION = 'UPDATE' THEN 0
	        ELSE 0
        END
    ) AS bit ) AS [IsNew];";

            /// <summary>
            /// Finds stored transactions for a batch without writing, matching on business day,
            /// location, UniqueKey and Number only; register and type are not compared, so one
            /// source row can return several stored transactions that differ only in those columns.
            /// </summary>
            internal const string READ =
@"
SELECT
    [T].[TransactionID]
    , [T].[BusinessDayKey]
    , [T].[LocationID]
    , [T].[RegisterID]
    , [T].[UniqueKey]
    --, [T].[TypeID]
FROM
    [Transaction].[Transactions] AS [T] WITH(nolock)
        INNER JOIN
            @Transactions AS [X]
                ON
	                [T].[BusinessDayKey] = [X].[BusinessDayKey]
	                AND
	                [T].[LocationID] = [X].[LocationID]
                    --AND
                    --[T].[RegisterID] = [X].[RegisterID]
                    AND
                    [T].[UniqueKey] = [X].[UniqueKey]
                    --AND
                    --[T].[TypeID] = [X].[TypeID]
                    AND
                    [T].[Number] = [X].[Number];";

            /// <summary>
            /// Looks up a sale, TypeID 1, by business day, location and OriginalID and returns at
            /// most one row; the register is not compared.
            /// </summary>
            internal const string READ_ONE =
@"
SELECT TOP( 1 )
	[TransactionID] AS [ID]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [Date]
	, [Gross]
	, [Net]
	--, [Tax]
    , [Number]
    , [TypeID]
FROM
	[Transaction].[Transactions] WITH(nolock)
WHERE
	[TypeID] = 1 -- only sale
	AND
	[BusinessDayKey] = @BusinessDayKey
	AND
	[LocationID] = @LocationID
	--AND
	--[RegisterID] = @RegisterID
	AND
	[OriginalID] = @OriginalID
    --AND
    --CASE
	--	WHEN @RegisterID = 0 THEN 1
	--	WHEN [RegisterID] = @RegisterID THEN 1
	--	ELSE 0
	--END = 1;
";

            internal const string INSERT_DEFINITIONS =
@"EXEC [ParserCache].[InsertDefinitions] @TransactionDefinitions;";

            internal const string UPDATE_DEFINITIONS =
@"EXEC [ParserCache].[ReleaseDefinitions] @ProcessID, @Keys;";

            internal const string INSERT_PRODUCTS =
@"INSERT INTO
	[Transaction].[TransactionProducts]
	(
		[TransactionID]
        , [ProductID]
		, [Amount]
        , [Price]
        , [Quantity]
		, [ProductOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
		, [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
	)
OUTPUT
    [INSERTED].[TransactionProductID]
    , [INSERTED].[TransactionID]
    , [INSERTED].[ProductID]
    , [INSERTED].[ProductOrder]
    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]
SELECT
	[TransactionID]
    , [ProductID]
	, [Amount]
    , [Price]
    , [Quantity]
	, [ProductOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
	, [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , NULL
FROM
	@TransactionProducts;";

            internal const string INSERT_PRODUCTS_CACHE =
@"EXEC [ParserCache].[InsertProducts] @TransactionProducts;";

            /// <summary>
            /// Works like INSERT_PRODUCTS but stores the lines as corrected, with IsCorrected 1 and
            /// each line's CorrectionTypeID copied, so the source table must carry that column.
            /// </summary>
            internal const string INSERT_DELETED_PRODUCTS =
@"INSERT INTO
	[Transaction].[TransactionProducts]
	(
		[TransactionID]
        , [ProductID]
		, [Amount]
        , [Price]
        , [Quantity]
		, [ProductOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
		, [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
        , [CorrectionTypeID]
	)
OUTPUT
    [INSERTED].[TransactionProductID]
    , [INSERTED].[TransactionID]
    , [INSERTED].[ProductID]
    , [INSERTED].[ProductOrder]
    , ISNULL( [INSERTED].[ParentID], 0 ) AS [ParentID]
SELECT
	[TransactionID]
    , [ProductID]
	, [Amount]
    , [Price]
    , [Quantity]
	, [ProductOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
	, [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , 1
    , [CorrectionTypeID]
FROM
	@TransactionProducts;";

            internal const string INSERT_DELETED_PRODUCTS_CACHE =
@"EXEC [ParserCache].[InsertDeletedProducts] @TransactionProducts;";

            private const string OLD_DELETE_PRODUCTS =
@"IF EXISTS
(
	SELECT 1
	FROM
		[Transaction].[TransactionProducts] AS [P] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[P].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[P].[TransactionID] = [X].[ID]
)
BEGIN
	DELETE FROM
		[Transaction].[TransactionProducts]
	FROM
		[Transaction].[TransactionProducts] AS [P] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[P].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[P].[TransactionID] = [X].[ID];
END;";
            internal const string DELETE_PRODUCTS =
@"DELETE FROM
	[Transaction].[TransactionProducts]
FROM
	[Transaction].[TransactionProducts] AS [P] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
    			    [P].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[P].[TransactionID] = [X].[ID];";

            /// <summary>
            /// Inserts discount lines with IsCorrected NULL; unlike INSERT_PRODUCTS there is no
            /// OUTPUT, so the new IDs are not returned.
            /// </summary>
            internal const string INSERT_DISCOUNTS =
@"INSERT INTO
	[Transaction].[TransactionDiscounts]
	(
		[TransactionID]
        , [DiscountID]
        , [Amount]
        , [Quantity]
		, [DiscountOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
		, [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
	)
SELECT
	[TransactionID]
    , [DiscountID]
	, [Amount]
    , [Quantity]
	, [DiscountOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
	, [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , NULL
FROM
	@TransactionDiscounts;";

            internal const string INSERT_DISCOUNTS_CACHE =
@"EXEC [ParserCache].[InsertDiscounts] @TransactionDiscounts;";

            /// <summary>
            /// Works like INSERT_DISCOUNTS but writes IsCorrected 1; there is no correction type
            /// column for discounts.
            /// </summary>
            internal const string INSERT_DELETED_DISCOUNTS =
@"INSERT INTO
	[Transaction].[TransactionDiscounts]
	(
		[TransactionID]
        , [DiscountID]
        , [Amount]
        , [Quantity]
		, [DiscountOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
		, [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [ParentID]
        , [IsCorrected]
	)
SELECT
	[TransactionID]
    , [DiscountID]
	, [Amount]
    , [Quantity]
	, [DiscountOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
	, [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , [ParentID]
    , 1
FROM
	@TransactionDiscounts;";

            internal const string INSERT_DELETED_DISCOUNTS_CACHE =
@"EXEC [ParserCache].[InsertDeletedDiscounts] @TransactionDiscounts;";

            private const string OLD_DELETE_DISCOUNTS =
@"IF EXISTS
(
	SELECT 1
	FROM
		[Transaction].[TransactionDiscounts] AS [D] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[D].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[D].[TransactionID] = [X].[ID]
)
BEGIN
	DELETE FROM
		[Transaction].[TransactionDiscounts]
	FROM
		[Transaction].[TransactionDiscounts] AS [D] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[D].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[D].[TransactionID] = [X].[ID];
END;";
            internal const string DELETE_DISCOUNTS =
@"DELETE FROM
	[Transaction].[TransactionDiscounts]
FROM
	[Transaction].[TransactionDiscounts] AS [D] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
					[D].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[D].[TransactionID] = [X].[ID];";

            /// <summary>
            /// Inserts tax lines; the tax table takes no ParentID, Quantity or IsCorrected column,
            /// and no IDs are returned.
            /// </summary>
            internal const string INSERT_TAXES =
@"INSERT INTO
	[Transaction].[TransactionTaxes]
	(
		[TransactionID]
        , [TaxID]
		, [Amount]
		, [TaxOrder]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
	    , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
	)
SELECT
	[TransactionID]
    , [TaxID]
	, [Amount]
	, [TaxOrder]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
	, [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
FROM
	@TransactionTaxes";
            internal const string INSERT_TAXES_CACHE =
@"EXEC [ParserCache].[InsertTaxes] @TransactionTaxes;";

            private const string OLD_DELETE_TAXES =
@"IF EXISTS
(
	SELECT 1
	FROM
		[Transaction].[TransactionTaxes] AS [T] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[T].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[T].[TransactionID] = [X].[ID]
)
BEGIN
	DELETE FROM
		[Transaction].[TransactionTaxes]
	FROM
		[Transaction].[TransactionTaxes] AS [T] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[T].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[T].[TransactionID] = [X].[ID];
END;";
            internal const string DELETE_TAXES =
@"DELETE FROM
	[Transaction].[TransactionTaxes]
FROM
	[Transaction].[TransactionTaxes] AS [T] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
					[T].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[T].[TransactionID] = [X].[ID];";

            /// <summary>
            /// Inserts payment lines with Change and Tip and IsCorrected NULL;
            /// INSERT_DELETED_PAYMENTS below writes 1 instead.
            /// </summary>
            internal const string INSERT_PAYMENTS =
@"INSERT INTO
	[Transaction].[TransactionPayments]
	(
		[TransactionID]
        , [PaymentID]
		, [Amount]
		, [PaymentOrder]
        , [Change]
		, [Tip]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
	    , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [IsCorrected]
	)
SELECT
	[TransactionID]
    , [PaymentID]
	, [Amount]
	, [PaymentOrder]
    , [Change]
	, [Tip]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
	, [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , NULL
FROM
	@TransactionPayments";
            internal const string INSERT_PAYMENTS_CACHE =
@"EXEC [ParserCache].[InsertPayments] @TransactionPayments;";

            internal const string INSERT_DELETED_PAYMENTS =
@"INSERT INTO
	[Transaction].[TransactionPayments]
	(
		[TransactionID]
        , [PaymentID]
		, [Amount]
		, [PaymentOrder]
        , [Change]
		, [Tip]
        , [LocationID]
        , [RegisterID]
        , [EmployeeID]
        , [TypeID]
        , [BusinessDayKey]
	    , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [CreatedBy]
        , [IsCorrected]
	)
SELECT
	[TransactionID]
    , [PaymentID]
	, [Amount]
	, [PaymentOrder]
    , [Change]
	, [Tip]
    , [LocationID]
    , [RegisterID]
    , [EmployeeID]
    , [TypeID]
    , [BusinessDayKey]
	, [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , @ProcessID
    , 1
FROM
	@TransactionPayments";
            internal const string INSERT_DELETED_PAYMENTS_CACHE =
@"EXEC [ParserCache].[InsertDeletedPayments] @TransactionPayments;";

            private const string OLD_DELETE_PAYMENTS =
@"IF EXISTS
(
	SELECT 1
	FROM
		[Transaction].[TransactionPayments] AS [P] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[P].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[P].[TransactionID] = [X].[ID]
)
BEGIN
	DELETE FROM
		[Transaction].[TransactionPayments]
	FROM
		[Transaction].[TransactionPayments] AS [P] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[P].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[P].[TransactionID] = [X].[ID];
END;";
            internal const string DELETE_PAYMENTS =
@"DELETE FROM
	[Transaction].[TransactionPayments]
FROM
	[Transaction].[TransactionPayments] AS [P] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
					[P].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[P].[TransactionID] = [X].[ID];";

            /// <summary>
            /// Works like CASH_OPERATIONS.MERGE_RECEIPTS plus Comment, which a match overwrites
            /// even when the source value is NULL.
            /// </summary>
            internal const string MERGE_RECEIPTS =
@"MERGE INTO
	[Transaction].[TransactionReceipts] AS [TR]
USING
	@Receipts AS [R]
ON
    [TR].[BusinessDayKey] = [R].[BusinessDayKey]
    AND
	[TR].[TransactionID] = [R].[TransactionID]
WHEN MATCHED THEN
	UPDATE
		SET
			[Body] = [R].[Body]
			, [ModifiedOn] = GETDATE()
			, [ModifiedBy] = @ProcessID
            , [BusinessDayKey] = [R].[BusinessDayKey]
	        , [BusinessTimeKey] = [R].[BusinessTimeKey]
            , [Comment] = [R].[Comment]
WHEN NOT MATCHED THEN
	INSERT
	(
		[TransactionID]
		, [Body]
		, [CreatedBy]
        , [BusinessDayKey]
	    , [BusinessTimeKey]
        , [Comment]
	)
	VALUES
	(
		[TransactionID]
		, [Body]
		, @ProcessID
        , [BusinessDayKey]
	    , [BusinessTimeKey]
        , [Comment]
	);";

            internal const string INSERT_ACTIONS =
@"INSERT INTO
    [Transaction].[TransactionActions]
    (
        [TransactionID]
        , [ActionID]
        , [EmployeeID]
        , [RegisterID]
        , [LocationID]
        , [TypeID]
        , [Count]
        , [Order]
        , [Description]        
        , [Value]
        , [ValueID]
        , [Duration]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [ActionDateTime]
        , [VideoDateTime]
        , [CreatedBy]
    )
SELECT
    [TransactionID]
    , [ActionID]
    , [EmployeeID]
    , [RegisterID]
    , [LocationID]
    , [TypeID]
    , [Count]
    , [Order]
    , [Description]     
    , [Value]
    , [ValueID]
    , [Duration]
    , [BusinessDayKey]
	, [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , [ActionDateTime]
    , [VideoDateTime]
    , @ProcessID
FROM
    @TransactionActions;";
            internal const string INSERT_ACTIONS_CACHE =
@"EXEC [ParserCache].[InsertActions] @TransactionActions;";

            private const string OLD_DELETE_ACTIONS =
@"IF EXISTS
(
	SELECT 1
	FROM
		[Transaction].[TransactionActions] AS [A] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[A].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[A].[TransactionID] = [X].[ID]
)
BEGIN
	DELETE FROM
		[Transaction].[TransactionActions]
	FROM
		[Transaction].[TransactionActions] AS [A] WITH(nolock)
			INNER JOIN 
				@Keys AS [X]
					ON
						[A].[BusinessDayKey] = [X].[BusinessDayKey]
						AND
						[A].[TransactionID] = [X].[ID];
END;";
            internal const string DELETE_ACTIONS =
@"DELETE FROM
	[Transaction].[TransactionActions]
FROM
	[Transaction].[TransactionActions] AS [A] WITH(nolock)
		INNER JOIN 
			@Keys AS [X]
				ON
					[A].[BusinessDayKey] = [X].[BusinessDayKey]
					AND
					[A].[TransactionID] = [X].[ID];";

            /// <summary>
            /// Despite the INSERT name this is a MERGE keyed on BusinessDayKey and TransactionID: a
            /// stored properties row has every counter and amount replaced by the source values, so
            /// a resent transaction overwrites rather than adds to them, and new rows get CreatedOn
            /// in UTC.
            /// </summary>
            internal const string INSERT_TRANSACTION_PROPERTIES =
@"MERGE INTO
                [Transaction].[TransactionProperties] AS [TP]
            USING
                @TransactionProperties AS [P]
            ON
                [TP].[BusinessDayKey] = [P].[BusinessDayKey]
            AND
                [TP].[TransactionID] = [P].[TransactionID]
            WHEN MATCHED THEN
                UPDATE
		                SET
		                    [TransactionID] = [P].[TransactionID]
                            , [BusinessDayKey] = [P].[BusinessDayKey]
                            , [BusinessTimeKey] = [P].[BusinessTimeKey]
                            , [BusinessTimeExtKey] = [P].[BusinessTimeExtKey]
                            , [CanceledOrVoidedItemsQuantity] = [P].[CanceledOrVoidedItemsQuantity]
                            , [CanceledOrVoidedItemsAmount] = [P].[CanceledOrVoidedItemsAmount]
                            , [CanceledItemsQuantity] = [P].[CanceledItemsQuantity]
                            , [CanceledItemsAmount] = [P].[CanceledItemsAmount]
                            , [VoidedItemsQuantity] = [P].[VoidedItemsQuantity]
                            , [VoidedItemsAmount] = [P].[VoidedItemsAmount]
                            , [CorrectedDiscountsQuantity] = [P].[CorrectedDiscountsQuantity]
                            , [CorrectedDiscountsAmount] = [P].[CorrectedDiscountsAmount]
                            , [ManualSaleQuantity] = [P].[ManualSaleQuantity]
                            , [ManualSaleAmount] = [P].[ManualSaleAmount]
                            , [ModifiedOn] = GETUTCDATE()
                            , [ModifiedBy] = @ProcessID
            WHEN NOT MATCHED THEN
	            INSERT
	            (
	            [TransactionID]
                , [BusinessDayKey]
                , [BusinessTimeKey]
                , [BusinessTimeExtKey]
                , [CanceledOrVoidedItemsQuantity]
                , [CanceledOrVoidedItemsAmount]
                , [CanceledItemsQuantity]
                , [CanceledItemsAmount]
                , [VoidedItemsQuantity]
                , [VoidedItemsAmount]
                , [CorrectedDiscountsQuantity]
                , [CorrectedDiscountsAmount]
                , [ManualSaleQuantity]
                , [ManualSaleAmount]
                , [CreatedOn]
                , [CreatedBy]
                )
                VALUES
                (
                [TransactionID]
                , [BusinessDayKey]
                , [BusinessTimeKey]
                , [BusinessTimeExtKey]
                , [CanceledOrVoidedItemsQuantity]
                , [CanceledOrVoidedItemsAmount]
                , [CanceledItemsQuantity]
                , [CanceledItemsAmount]
                , [VoidedItemsQuantity]
                , [VoidedItemsAmount]
                , [CorrectedDiscountsQuantity]
                , [CorrectedDiscountsAmount]
                , [ManualSaleQuantity]
                , [ManualSaleAmount]
                , GETUTCDATE()
                , @ProcessID
                );";
            #endregion
        }

        internal static class TRANSACTION_ACTIONS
        {
            #region COMMANDS

            /// <summary>
            /// Returns the action dictionary ordered by ActionID, with Name and DisplayAs.
            /// </summary>
            internal const string SELECT =
@"SELECT
    [ActionID]
    , [Name]
    , [DisplayAs]
FROM
    [Transaction].[Actions] WITH(nolock)
ORDER BY
    [ActionID] ASC;";

            #endregion
        }
    }
}
