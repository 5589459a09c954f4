/*
 * Loads brands, register and controller models, locations, controllers, registers and cameras from
 * SQL Server into a Repository, and merges registers back into the database. Each loader reads the
 * lookup tables first. It then reads locations with the brands list, controllers with the
 * locations and controller models, and registers with the controllers and register models, so each
 * read needs the one before it. UpdateRepository refreshes an existing repository by location
 * identification pattern or by the parser's register model name, and UpdateLocationsByIDs adds
 * locations for given IDs without clearing anything. GetRepositoryForController builds a fresh
 * repository around the first active location, and Write accepts only register lists, upserting
 * them through a MERGE.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Data.SqlClient;
using Dapper;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Queries go through the base ReadList and Write helpers, the FACTORY builders and the PARAMS
    /// parameter builders; only ReadCameras opens its own connection.
    /// </summary>
    public class DBObjects : DB
    {
        /// <summary>
        /// Runtime class name, put in front of each log message so entries from a subclass show the
        /// subclass's name.
        /// </summary>
        string type;
        /// <summary>
        /// Hands every setting to the base unchanged; the only extra work is caching the class
        /// name.
        /// </summary>
        public DBObjects(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType) : base(id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType)
        {
            type = GetType().Name;
        }

        internal void UpdateLocationsByIDs(Repository repository, ParserType parserType, string identificationNumber, string identificationPrefix, List<Int64> missingLocationsIDs)
        {
            logger.Information(string.Format("{0}: Repository is being updated.", type), parserType, ProcessID);

            // Starts as null and is checked for null before the locations are copied at the end.
            ConcurrentSortedList<Int64, Location> locations = null;

            // Brands are read first because the location reader below takes this list as an
            // argument.
            var brands = ReadList<Brand>(
                FACTORY.Create<Brand>,
                @"SELECT
	[BrandID] AS [ID]
    , [Name]
FROM
	[Brand].[Brands] WITH(nolock)
ORDER BY
    [BrandID] ASC;"
                );

            logger.Information(string.Format("{0}: Brands: {1}", type, brands.Count), parserType, ProcessID);

            // Read here because the controller reader below takes this list as an argument.
            var controllerModels = ReadList<ControllerModel>(
    FACTORY.Create<ControllerModel>,
    @"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Controller].[Models] with(nolock);");

            logger.Information(string.Format("{0}: Controller models: {1}", type, controllerModels.Count), parserType, ProcessID);

            // UTC prefers the timezone table's value and falls back to the location's own column
            // when the left join finds no timezone. Codes are upper-cased with defaults: a NULL
            // CountryCode becomes 'US', and a LanguageCode of 'en-us' becomes 'EN-US'. A NULL
            // Identification becomes an empty string.
            locations = 
                ReadList<Location, Brand>(
                FACTORY.Create<Location, Brand>,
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
    [LocationID] ASC;"
,
brands,
PARAMS.Ids(ProcessID, missingLocationsIDs)
);

            var controllers = ReadList<Controller, Location, ControllerModel>(
                FACTORY.Create<Controller, Location, ControllerModel>,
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
",
locations,
controllerModels,
PARAMS.Ids(ProcessID, missingLocationsIDs)
);


            // Skips a null or empty result; each remaining location is added under its key to the
            // existing collection.
            if (locations != null && locations.Any())            
                locations.ForEach(l => repository.Locations.Add(l.Key, l.Value));
            
        }


        /// <summary>
        /// Returns one entry per row of the Locations table with its LocationID and a SystemID from
        /// the config function, or 0 when that function returns NULL. The function gets the same
        /// arguments on every row. Unlike the other queries, this one names the database explicitly
        /// and does not filter by Status.
        /// </summary>
        public List<SystemIDCollection> SelectSystemID()
        {
            var systemIDInfo = ReadList<SystemIDCollection>(
                FACTORY.Create<SystemIDCollection>,
                @"SELECT
            L.[LocationID]
            , ISNULL([BRITEFEN].[Config].[VariableBigInt]('SYSTEM','SystemID'),0) AS SystemID
            FROM [EZ360Objects].[Location].[Locations] L"
              );


            // A null read result is passed on as null rather than as an empty list.
            if (systemIDInfo == null)
                return null;
            return systemIDInfo.Values.ToList();
        }

        public void UpdateRepository(Repository repository, ParserType parserType, string identificationNumber = "", string identificationPrefix = "", bool clearAll = true)
        {
            logger.Information(string.Format("{0}: Repository is being updated.", type), parserType, ProcessID);

            // Lookup lists come first because the location, controller and register readers take
            // them as arguments.
            var brands = ReadList<Brand>(
                FACTORY.Create<Brand>,
                @"SELECT
	[BrandID] AS [ID]
    , [Name]
FROM
	[Brand].[Brands] WITH(nolock)
ORDER BY
    [BrandID] ASC;"
                );

            logger.Information(string.Format("{0}: Brands: {1}", type, brands.Count), parserType, ProcessID);

            var registerModels = ReadList<RegisterModel>(
                FACTORY.Create<RegisterModel>,
                @"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Register].[Models] with(nolock);");


            // Register models feed the register readers in both branches below.
            logger.Information(string.Format("{0}: Register models: {1}", type, registerModels.Count), parserType, ProcessID);


            var controllerModels = ReadList<ControllerModel>(
    FACTORY.Create<ControllerModel>,
    @"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Controller].[Models] with(nolock);");

            logger.Information(string.Format("{0}: Controller models: {1}", type, controllerModels.Count), parserType, ProcessID);


            // Each of these three lists is assigned by whichever branch runs below; both branches
            // assign all three.
            ConcurrentSortedList<Int64, Location> locations = null;
            ConcurrentSortedList<Int64, Controller> controllers = null;
            ConcurrentSortedList<Int64, Register> registers = null;


            // Either part being non-blank picks the identification branch; a blank prefix with
            // number '123' still uses it, with the pattern built from '123' alone.
            if (!string.IsNullOrWhiteSpace(identificationPrefix) || !string.IsNullOrWhiteSpace(identificationNumber))
            {
                // Prefix and number are joined as they are, so 'AB' and '42' give 'AB42', which
                // PARAMS.LocationIdentificationPattern turns into @IdentificationPattern.
                var currentIdentification = identificationPrefix + identificationNumber;
                // In this branch a location needs no controller or register to qualify; any
                // location that isn't 'N' and matches the pattern is read.
                locations = ReadList<Location, Brand>(
                    FACTORY.Create<Location, Brand>,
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
        [LocationID] ASC;",

                        brands,
                        PARAMS.LocationIdentificationPattern(currentIdentification, parserType)
                    );

                // Controllers whose location matches the same pattern and isn't 'N'; this query
                // has no ORDER BY, unlike the other controller reads.
                controllers = ReadList<Controller, Location, ControllerModel>(
                            FACTORY.Create<Controller, Location, ControllerModel>,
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
        
        
        ",
                        locations,
                        controllerModels,
                        PARAMS.LocationIdentificationPattern(currentIdentification, parserType)

                    );

                // Like the branch without an identification, this register query skips registers
                // whose Status is 'N'.
                registers = ReadList<Register, Controller, RegisterModel>(
                            FACTORY.Create<Register, Controller, RegisterModel>,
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
    )",
                        controllers,
                        registerModels,
                        PARAMS.ZensaLixRegisters(parserType, currentIdentification)

                    );
            }
            else
            {
                // A location qualifies when it has a controller (not 'N', ModelID not 0, 10 or
                // 100) carrying a register of the parser's model; the register's own Status is not
                // checked here. The model subquery is compared with '=', so SQL Server raises an
                // error if more than one register model has that name.
                locations = ReadList<Location, Brand>(
                               FACTORY.Create<Location, Brand>,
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
    [LocationID] ASC;",
                        brands,
                        PARAMS.ParserType(ProcessID, parserType)
                    );


                // Controllers that carry a register of the parser's model and whose location isn't
                // 'N'; as in the location query, the register's Status is not checked.
                controllers = ReadList<Controller, Location, ControllerModel>(
                            FACTORY.Create<Controller, Location, ControllerModel>,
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
",
                            locations,
                            controllerModels,
                            PARAMS.ParserType(ProcessID, parserType)
                    );


                // This register query is stricter than the location and controller queries: the
                // register, its controller and its location must all be non-'N'. When a register
                // has no camera, CameraNumber is -1 and VideoHQ and VideoLQ are 0.
                registers = ReadList<Register, Controller, RegisterModel>(
                            FACTORY.Create<Register, Controller, RegisterModel>,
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
	);",
                        controllers,
                        registerModels,
                        PARAMS.ParserType(ProcessID, parserType)
                    );

            }


            // Logs the sizes of the three lists read by whichever branch ran.
            logger.Information(string.Format("{0}: Locations: {1}", type, locations.Count), parserType, ProcessID);
            logger.Information(string.Format("{0}: Controllers: {1}", type, controllers.Count), parserType, ProcessID);
            logger.Information(string.Format("{0}: Registers: {1}", type, registers.Count), parserType, ProcessID);

            // True empties the whole repository through ClearAll; false clears only the four
            // collections refilled below and leaves the rest as it was.
            if (clearAll)
            {
                repository.ClearAll();
            }
            else
            {
                repository.Brands.Clear();
                repository.RegisterModels.Clear();
                repository.ControllerModels.Clear();
                repository.Locations.Clear();
            }

            // Refills in lookup-first order, each item added under its key.
            brands.ForEach(b => repository.Brands.Add(b.Key, b.Value));
            registerModels.ForEach(m => repository.RegisterModels.Add(m.Key, m.Value));
            controllerModels.ForEach(c => repository.ControllerModels.Add(c.Key, c.Value));
            locations.ForEach(l => repository.Locations.Add(l.Key, l.Value));



            logger.Information(string.Format("{0}: Repository has been updated.", type), parserType, ProcessID);
        }
        /// <summary>
        /// Builds a new Repository for a single controller. It holds the lowest active LocationID,
        /// that location's controllers, the registers of the first controller read and all active
        /// cameras; the lookup tables are read in full. Unlike UpdateRepository, neither
        /// controllers nor registers are filtered by model.
        /// </summary>
        public Repository GetRepositoryForController()
        {
            // The log calls in this method pass no parser type or process ID, unlike the update
            // methods.
            logger.Information(string.Format("{0}: Repository is being created.", type));

            var brands = ReadList<Brand>(
                FACTORY.Create<Brand>,
                @"SELECT
	[BrandID] AS [ID]
    , [Name]
FROM
	[Brand].[Brands] WITH(nolock)
ORDER BY
    [BrandID] ASC;"
                );

            logger.Information(string.Format("{0}: Brands: {1}", type, brands.Count));

            var registerModels = ReadList<RegisterModel>(
                FACTORY.Create<RegisterModel>,
                @"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Register].[Models] with(nolock);");


            logger.Information(string.Format("{0}: Register models: {1}", type, registerModels.Count));


            var controllerModels = ReadList<ControllerModel>(
    FACTORY.Create<ControllerModel>,
    @"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Controller].[Models] with(nolock);");

            logger.Information(string.Format("{0}: Controller models: {1}", type, controllerModels.Count));



            // TOP(1) with ORDER BY LocationID picks the lowest active LocationID. Identification
            // and TimezoneName are fixed to '', and UTC is the location's own column rather than
            // the timezone table's.
            var locations = ReadList<Location, Brand>(
                FACTORY.Create<Location, Brand>,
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
ORDER BY LocationID;", //Just For a Controller
                    brands
                    );

            logger.Information(string.Format("{0}: Locations: {1}", type, locations.Count));


            // The subquery repeats the same TOP(1) choice, so these controllers belong to the one
            // location read above.
            var controllers = ReadList<Controller, Location, ControllerModel>(
                FACTORY.Create<Controller, Location, ControllerModel>,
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
    AND [Status] <> 'N';",
                    locations,
                    controllerModels
                    );

            logger.Information(string.Format("{0}: Controllers: {1}", type, controllers.Count));



            // Reads the registers of the first controller in the list, with @ID built from
            // controllers.FirstOrDefault().Key. This query also returns CameraID, -1 when the
            // register has no camera.
            var registers = ReadList<Register, Controller, RegisterModel>(
                FACTORY.Create<Register, Controller, RegisterModel>,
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
	    R.[Status] <> 'N';",
                    controllers,
                    registerModels,                    
                    PARAMS.ID(ProcessID, controllers.FirstOrDefault().Key)
                    );

            logger.Information(string.Format("{0}: Registers: {1}", type, registers.Count));


            // Cameras come from a separate connection rather than through ReadList.
            var cameras = this.ReadCameras();

            logger.Information(string.Format("{0}: Cameras: {1}", type, cameras.Count));

            // A new instance on each call, with nothing shared with a repository refreshed by
            // UpdateRepository.
            var repository = new Repository();

            brands.ForEach(b => repository.Brands.Add(b.Key, b.Value));
            registerModels.ForEach(m => repository.RegisterModels.Add(m.Key, m.Value));
            controllerModels.ForEach(m => repository.ControllerModels.Add(m.Key, m.Value));
            locations.ForEach(l => repository.Locations.Add(l.Key, l.Value));
            registers.ForEach(r => repository.Registers.Add(r.Key, r.Value));

            // Cameras are a plain list, so each one is keyed by its ID property.
            cameras.ForEach(c => repository.Cameras.Add(c.ID, c));

            logger.Information(string.Format("{0}: Repository has been created.", type));

            return repository;
        }

        /// <summary>
        /// Active cameras in CameraID order, mapped by Dapper from the column aliases, with
        /// CameraID aliased to ID.
        /// </summary>
        public List<Camera> ReadCameras()
        {
            // The using block disposes the connection on return or on an exception.
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                // The arguments are no parameters, no transaction, buffered true and the command
                // timeout; with buffering, every row is read into memory before the connection is
                // disposed.
                return connection.Query<Camera>(
                    @"SELECT [CameraID] AS [ID]
      ,[Number]
      ,[VideoHQ]
      ,[VideoLQ]
  FROM [Camera].[Cameras] WITH(nolock)
  WHERE [Status] <> 'N'
  ORDER BY [CameraID] ASC",
                    null,
                    null,
                    true,
                    CommandTimeout
                    ).AsList();
            }
        }

        /// <summary>
        /// Writes only register lists. A null list, or one that is not a Location, Controller or
        /// Register sequence, throws NotSupportedException. Location and controller lists log an
        /// error and return false. The method returns true only when the register MERGE reports
        /// success.
        /// </summary>
        public bool Write<T>(IEnumerable<T> list) where T : DBObject
        {
            bool isSuccessfull = false;

            if (list != null)
            {
                // The 'as' casts test the list's runtime type; IEnumerable<T> is covariant, so a
                // List<Register> passes the Register test. The checks run in order, so a list
                // matching more than one type takes the first matching branch.
                IEnumerable<Location> locationsCollection = list as IEnumerable<Location>;
                IEnumerable<Controller> controllersCollection = list as IEnumerable<Controller>;
                IEnumerable<Register> registersCollection = list as IEnumerable<Register>;

                // Location lists are never written; the result stays false.
                if (locationsCollection != null)
                {
                    isSuccessfull = false;
                    logger.Error(string.Format("{0}: New locations have not been written because direct database insering is obsolete. Please use Data Interface insering instead.", type), ParserType, ProcessID, null);

                }
                else if (controllersCollection != null)
                {
                    // Controller lists are rejected the same way as location lists.
                    isSuccessfull = false;
                    logger.Error(string.Format("{0}: New controllers have not been written because direct database insering is obsolete. Please use Data Interface insering instead.", type), ParserType, ProcessID, null);

                }
                else if (registersCollection != null)
                {
                    // An empty register list still reaches this branch and runs the MERGE.
                    IEnumerable<Register> registers = registersCollection;
                    // MERGE matches on Number, ControllerID and ModelID. A match sets Status 'Y'
                    // and takes the incoming Name only when ModifiedBy is NULL, 0 or 1, so a row
                    // with ModifiedBy 5 keeps its stored Name and DisplayAs. An unmatched row is
                    // inserted with a new GUID, RevenueID 0, ViewID 1, the upper-cased name as
                    // DisplayAs, @ProcessID as CreatedBy and the current UTC time. The OUTPUT rows
                    // and the same registers go to the base Write with FACTORY.Update.
                    isSuccessfull = this.Write<Register>(
                        FACTORY.Update,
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
    , INSERTED.[ControllerID];",
                        PARAMS.Prepare<Register>(ProcessID, registers)
                        , registers
                        );


                    // Count() enumerates the registers again to report how many were sent.
                    if (isSuccessfull)
                        logger.Trace(string.Format("{0}: New registers ({1}) have been written.", type, registers.Count()), ParserType, ProcessID);
                    else
                        logger.Error(string.Format("{0}: New registers have not been written.", type), ParserType, ProcessID, null);
                }
                else
                {
                    // A non-null list of any type other than the three checked above.
                    throw new NotSupportedException(string.Format("{0}: Unknown type: {1}.", type, typeof(T)));
                }
            }
            else
            {
                // A null list is reported the same way, as an unknown type.
                throw new NotSupportedException(string.Format("{0}: Unknown type: {1}.", type, typeof(T)));
            }

            // False for rejected location and controller lists; for registers, whatever the base
            // Write returned.
            return isSuccessfull;
        }
    }
}
