/*
 * Loads brands, models, locations, controllers, registers, sensors and tables from SQL Server
 * through Dapper into a Repository, and writes new or changed locations, controllers, registers,
 * sensors and tables back with MERGE statements. Reads run from the leaves up: brands and models
 * first, then locations mapped onto brands, controllers mapped onto locations and models, and
 * finally registers, sensors or tables mapped onto controllers, so each step needs the lists built
 * by the step before. Which query set runs depends on whether an identification pattern is given
 * and on the sensor flag fixed at construction. Each write method sends its whole collection as
 * one table parameter, then sorts the input objects and the MERGE output rows by corresponding
 * keys and copies the database IDs back by position.
 */
using Dapper;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Tables;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Instances keep no loaded data between calls: each public method rereads what it needs, and
    /// results live only in the passed Repository or in the returned objects.
    /// </summary>
    public class ObjectsDbContext : DbContext
    {
        /// <summary>
        /// Set once at construction; when true and no identification pattern is given,
        /// UpdateRepository loads sensors instead of registers and tables.
        /// </summary>
        private readonly bool _isSensor;
        /// <summary>
        /// Forwards every setting to the base context together with the fixed name "Objects";
        /// isSensor defaults to false, so callers that omit it get the register-based load.
        /// </summary>
        public ObjectsDbContext(
     long processID
    , string connectionString
    , int commandTimeout
    , int commandTimeoutInterval
    , ParserType parserType
    , int databaseConnectionTries
    , int delayAfterDatabaseError,
     bool isSensor = false
    )
            : base(
               processID
              , connectionString
              , commandTimeout
              , commandTimeoutInterval
              , parserType
              , "Objects"
              , databaseConnectionTries
              , delayAfterDatabaseError
                  )
        {
            _isSensor = isSensor;
        }

        /// <summary>
        /// Rebuilds the given repository in place. The brand and model lists are read first because
        /// every later mapper resolves IDs against them. The prefix and number are joined into one
        /// pattern; when that is blank or whitespace the whole parser-wide set is loaded, otherwise
        /// only locations whose Identification matches the pattern, with their controllers,
        /// registers and tables.
        /// </summary>
        public void UpdateRepository(Repository repository, string identificationNumber = "", string identificationPrefix = "", bool clearAll = true)
        {
            LogInformation($"Repository is being updated.");

            // Brands and register and sensor models go into concurrent sorted lists because the
            // mappers below take that type; controller models use a plain SortedList, the type
            // ReadLocationControllers expects.
            var brands = Read<Brand>(_SqlQueryBrandRead).AsConcurrentSortedList();
            LogInformation($"Brands: {brands.Count}");

            var registerModels = Read<RegisterModel>(_SqlQueryRegisterModelRead).AsConcurrentSortedList();
            LogInformation($"Register models: {registerModels.Count}");

            var sensorModels = Read<SensorModel>(_SqlQuerySensorModelRead).AsConcurrentSortedList();
            LogInformation($"Sensor models: {sensorModels.Count}");

            var controllerModels = Read<ControllerModel>(_SqlQueryControllerModelRead).AsSortedList();
            LogInformation($"Controller models: {controllerModels.Count}");

            // Example: prefix "AB" and number "12" give "AB12"; both left at their defaults give
            // an empty string, which takes the unfiltered branch.
            var identificationPattern = identificationPrefix + identificationNumber;

            SortedList<long, Location> locations;
            ConcurrentSortedList<long, Controller> controllers;
            // These start as null because each branch fills only some of them: the sensor branch
            // leaves registers and tables null, the other two branches leave sensors null; the
            // logging and copy steps below use ?. to cope with that.
            SortedList<long, Register> registers = null;
            SortedList<long, Sensor> sensors = null;
            ConcurrentSortedList<long, Table> tables = null;

            if (string.IsNullOrWhiteSpace(identificationPattern))
            {
                if (_isSensor == false)
                {
                    // Parser-wide register branch. Locations are read before controllers so
                    // controllers can attach to them, and controllers before registers and tables
                    // so those can resolve their controller by ID.
                    locations = ReadBrandLocations(
                        _SqlQueryLocationRead,
                        SqlParameterFactory.ParserType(ProcessID, ParserType),
                        brands);

                    controllers = ReadLocationControllers(
                    _SqlQueryLocationControllerRead,
                    SqlParameterFactory.ParserType(ProcessID, ParserType),
                    locations,
                    controllerModels);

                    registers = ReadControllerRegisters(
                       _SqlQueryLocationControllerRegisterRead,
                       SqlParameterFactory.ParserType(ProcessID, ParserType),
                       controllers,
                       registerModels);

                    // Tables are requested by the keys of the controllers just read, so only
                    // tables of those controllers come back.
                    tables = ReadControllerTables(
                        _SqlQueryControllerTableRead,
                        SqlParameterFactory.Keys(ProcessID, controllers.Keys),
                        controllers);
                }
                else
                {
                    // The sensor queries take the enum member's name as text, and they match every
                    // sensor model whose name contains it.
                    var parserName = Enum.GetName(typeof(ParserType), ParserType);

                    locations = ReadBrandLocations(
                       _SqlQueryLocationReadBySensor,
                        SqlParameterFactory.SensorType(ProcessID, parserName),
                        brands);

                    controllers = ReadLocationControllers(
                        _SqlQueryLocationControllerReadBySensor,
                        SqlParameterFactory.SensorType(ProcessID, parserName),
                            locations,
                            controllerModels);

                    // ReadControllerSensors builds its own parameters from ParserType, so none are
                    // passed here; tables are not read in this branch.
                    sensors = ReadControllerSensors(
                          _SqlQueryLocationControllerSensorRead,
                              controllers,
                              sensorModels);

                }
            }
            else
            {
                // Identification-filtered branch: the three queries share one pattern parameter.
                // Controllers here are not required to own a register of the parser's model; only
                // the register query filters by parser name.
                locations = ReadBrandLocations(
                  _SqlQueryIdentifiedLocationRead,
                   SqlParameterFactory.IdentifiedLocationsRead(identificationPattern,
                                                               ParserType),
                   brands);

                controllers = ReadLocationControllers(
                    _SqlQueryIdentifiedLocationControllerRead,
                        SqlParameterFactory.IdentifiedLocationsRead(identificationPattern, ParserType),
                              locations,
                              controllerModels);

                registers = ReadControllerRegisters(
                    _SqlQueryIdentifiedLocationControllerRegisterRead,
                            SqlParameterFactory.IdentifiedLocationsRead(identificationPattern, ParserType),
                            controllers,
                            registerModels);

                tables = ReadControllerTables(_SqlQueryControllerTableRead,
                         SqlParameterFactory.Keys(ProcessID, controllers.Keys),
                            controllers);
            }

            // Register and sensor counts are logged as 0 when the branch taken did not read them.
            LogInformation($"Locations: {locations.Count}");
            LogInformation($"Controllers: {controllers.Count}");
            LogInformation($"Registers: {registers?.Count ?? 0}");
            LogInformation($"Sensors: {sensors?.Count ?? 0}");

            // Clearing comes only after every read has finished, so an exception from any query
            // leaves the previous repository contents in place.
            repository.Brands.Clear();
            repository.RegisterModels.Clear();
            repository.ControllerModels.Clear();
            repository.Locations.Clear();
            repository.SensorModels.Clear();
            repository.Registers?.Clear();
            repository.Sensors?.Clear();
            repository.Tables?.Clear();

            // No controller collection is filled here; controllers are held in the Controllers
            // list of the location each one was attached to by ReadLocationControllers.
            brands.ForEach(b => repository.Brands.Add(b.Key, b.Value));
            registerModels.ForEach(m => repository.RegisterModels.Add(m.Key, m.Value));
            controllerModels.ForEach(c => repository.ControllerModels.Add(c.Key, c.Value));
            sensorModels.ForEach(c => repository.SensorModels.Add(c.Key, c.Value));
            locations.ForEach(l => repository.Locations.Add(l.Key, l.Value));
            registers?.ForEach(l => repository.Registers.Add(l.Key, l.Value));
            sensors?.ForEach(l => repository.Sensors.Add(l.Key, l.Value));
            tables?.ForEach(t => repository.Tables.Add(t.Key, t.Value));

            LogInformation($"Repository has been updated.");
        }

        /// <summary>
        /// Adds locations with the given IDs to the repository without clearing it. Only locations
        /// that are active and have at least one active controller outside the excluded models are
        /// returned. Brands and controller models are reread because the mappers need them to
        /// resolve each row's brand and model.
        /// </summary>
        public void UpdateLocationsByIDs(Repository repository, ParserType parserType, string identificationNumber, string identificationPrefix, List<long> missingLocationsIDs)
        {
            LogInformation($"Repository is being updated.");

            var brands = Read<Brand>(_SqlQueryBrandRead).AsConcurrentSortedList();
            LogInformation($"Brands: {brands.Count}");

            var controllerModels = Read<ControllerModel>(_SqlQueryControllerModelRead).AsSortedList();
            LogInformation($"Controller models: {controllerModels.Count}");

            var locations = ReadBrandLocations(
                    _SqlQueryLocationRead_ByIds,
                     SqlParameterFactory.Keys(ProcessID, missingLocationsIDs),
                     brands);

            // The returned list is not stored; the call is made so that each controller is added
            // to its location's Controllers list and gets its Location and Model set.
            var controllers = ReadLocationControllers(
                _SqlQueryLocationControllerRead_ByIds,
                SqlParameterFactory.Keys(ProcessID, missingLocationsIDs),
                        locations,
                        controllerModels);

            // An empty ID list or no qualifying rows leaves the repository untouched.
            if (locations != null && locations.Any())
            {
                locations.ForEach(l => repository.Locations.Add(l.Key, l.Value));
            }
        }

        public Repository GetRepositoryForController()
        {
            LogInformation($"Repository is being created.");

            var brands = Read<Brand>(_SqlQueryBrandRead).AsConcurrentSortedList();
            LogInformation($"Brands: {brands.Count}");

            var registerModels = Read<RegisterModel>(_SqlQueryRegisterModelRead).AsConcurrentSortedList();
            LogInformation($"Register models: {registerModels.Count}");

            var controllerModels = Read<ControllerModel>(_SqlQueryControllerModelRead).AsSortedList();
            LogInformation($"Controller models: {controllerModels.Count}");

            // Null is passed as parameters because these two queries take none.
            var locations = ReadBrandLocations(_SqlQueryLocationReadOneForRepository, null, brands);
            LogInformation($"Locations: {locations.Count}");

            var controllers = ReadLocationControllers(_SqlQueryLocationControllerReadOneForRepository, null, locations, controllerModels);
            LogInformation($"Controllers: {controllers.Count}");

            // The anonymous object supplies @ID; the first key of the sorted controller list is
            // used, so registers of any other controller at that location are not loaded.
            var registers = ReadControllerRegisters(_SqlQueryLocationControllerRegisterReadByControllerID, new { ID = controllers.Keys.FirstOrDefault() }, controllers, registerModels);
            LogInformation($"Registers: {registers.Count}");

            var repo = new Repository();

            brands.ForEach(b => repo.Brands.Add(b.Key, b.Value));
            registerModels.ForEach(r => repo.RegisterModels.Add(r.Key, r.Value));
            controllerModels.ForEach(m => repo.ControllerModels.Add(m.Key, m.Value));
            locations.ForEach(l => repo.Locations.Add(l.Key, l.Value));
            registers.ForEach(l => repo.Registers.Add(l.Key, l.Value));

            LogInformation("Repository has been created.");

            return repo;
        }

        /// <summary>
        /// Reads one register by ID, mapping it against the controllers and register models already
        /// held in the repository instead of rereading them. FirstOrDefault yields the default
        /// value when no row with that ID sits under an active controller at an active location.
        /// </summary>
        internal Register GetRegisterById(Repository repository, long key, DBOption option)
        {
            var controllers = repository.Controllers.AsConcurrentSortedList();

            return ReadControllerRegisters(
                _SqlQueryRegisterReadByKeys,
                SqlParameterFactory.ObjectsByIds(ProcessID, new[] { key }),
                controllers,
                repository.RegisterModels).Values.FirstOrDefault();
        }


        /// <summary>
        /// Reads one camera by ID with no mapping; a camera row carries only its ID, number and the
        /// two video columns. FirstOrDefault yields the default value when no camera has that ID.
        /// </summary>
        internal Camera GetCameraById(Repository repository, long key, DBOption option)
        {
            var controllers = repository.Controllers.AsConcurrentSortedList();

            return ReadControllerCameras(
             _SqlQueryCameraReadByKeys,
             SqlParameterFactory.ObjectsByIds(ProcessID, new[] { key })).Values.FirstOrDefault();
        }

        /// <summary>
        /// Reuses the by-IDs location query with a single key, so a location is found only if it is
        /// active and has an active controller outside the excluded models; its brand is resolved
        /// from the repository's brands.
        /// </summary>
        internal Location GetLocationById(Repository repository, long key, DBOption option)
        {
            return ReadBrandLocations(
                _SqlQueryLocationRead_ByIds,
                SqlParameterFactory.ObjectsByIds(ProcessID, new[] { key }),
                repository.Brands).Values.FirstOrDefault();
        }

        /// <summary>
        /// Returns one row per location, whatever its status, each paired with the same system-wide
        /// value read through a configuration function, or 0 when that value is null.
        /// </summary>
        public List<SystemIDCollection> SelectSystemID()
        {

            return Read<SystemIDCollection>(_SqlQueryTableLocation).AsList();
        }

        #region Private Methods

        /// <summary>
        /// Splits each row at the ID column: the leading BrandID becomes the mapper's first
        /// argument and the remaining columns fill a Location, whose Brand is then set from
        /// brandList. The result is a SortedList, the type ReadLocationControllers takes.
        /// </summary>
        private SortedList<long, Location> ReadBrandLocations(string sqlQuery, object sqlParameters, ConcurrentSortedList<long, Brand> brandList)
            => Read<long, Location, Location>(
                sqlQuery,
                sqlParameters,
                "ID",
                (brandId, location) =>
                     {
                         // Lookup by the row's brand ID; brandList is filled from all brands by
                         // the callers shown, so every location row's brand is expected to be
                         // present.
                         var brand = brandList[brandId];
                         location.Brand = brand;
                         return location;
                     })
                 .AsSortedList();

        /// <summary>
        /// Rows start with ModelID and ControllerID, followed by the register columns from ID on;
        /// splitting on "ControllerID, ID" yields the model ID, the controller ID and the register
        /// in that order, and the mapper wires the register to both.
        /// </summary>
        private SortedList<long, Register> ReadControllerRegisters(string sqlQuery, object parameters,
                                                                     ConcurrentSortedList<long, Controller> controllerList,
                                                                            ConcurrentSortedList<long, RegisterModel> registerModelList)
            => Read<long, long, Register, Register>(
                sqlQuery,
                parameters,
                "ControllerID, ID",
                (modelId, controllerId, register) =>
                {
                    // Both lookups need the row's controller and model in the passed lists; the
                    // callers pass the controllers they have just read or those already in the
                    // repository.
                    var controller = controllerList[controllerId];
                    var registerModel = registerModelList[modelId];
                    register.Model = registerModel;
                    register.Controller = controller;
                    return register;

                })
               .AsSortedList();

        /// <summary>
        /// Shares its split layout with ReadControllerRegisters: ModelID, ControllerID, then the
        /// sensor columns. The query takes the parser name as @ParserName.
        /// </summary>
        private SortedList<long, Sensor> ReadControllerSensors(string sqlQuery,
                                                                     ConcurrentSortedList<long, Controller> controllerList,
                                                                            ConcurrentSortedList<long, SensorModel> sensorModelList)
            => Read<long, long, Sensor, Sensor>(
                sqlQuery,
                SqlParameterFactory.SensorType(ProcessID, Enum.GetName(typeof(ParserType), ParserType)),
                "ControllerID, ID",
                (modelId, controllerId, sensor) =>
                {
                    // modelId comes first because the sensor query selects ModelID before
                    // ControllerID; reordering those columns would swap these two lookups.
                    var controller = controllerList[controllerId];
                    var sensorModel = sensorModelList[modelId];
                    sensor.Model = sensorModel;
                    sensor.Controller = controller;
                    return sensor;

                })
               .AsSortedList();

        /// <summary>
        /// No split or mapping: each row fills a Camera directly, and the rows are collected into a
        /// sorted list.
        /// </summary>
        private SortedList<long, Camera> ReadControllerCameras(string sqlQuery, object parameters)
     => Read<Camera>(
         sqlQuery,
         parameters)
        .AsSortedList();

        /// <summary>
        /// Calls Dapper's Query directly on a connection of its own, disposed when the method
        /// returns; Dapper buffers rows by default, so the list is complete before disposal. The
        /// split on "LocationID, ID" yields the ModelID, the LocationID and the controller. Besides
        /// returning controllers, it changes the passed locations by appending to their Controllers
        /// lists.
        /// </summary>
        private ConcurrentSortedList<long, Controller> ReadLocationControllers(string sqlQuery, object parameters,
                                                                        SortedList<long, Location> locationList,
                                                                            SortedList<long, ControllerModel> controllerModelList)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<long, long, Controller, Controller>(
                        sqlQuery,
                        (controllerModelId, locationId, controller) =>
                        {

                            // A controller whose location is not in locationList is still
                            // returned, but gets no Location or Model from this code and joins no
                            // location's list.
                            if (locationList.ContainsKey(locationId))
                            {
                                var location = locationList[locationId];
                                location.Controllers.Add(controller);
                                // controllerModelList is a SortedList, so an unknown model ID
                                // throws KeyNotFoundException and aborts the whole read.
                                var controllerModel = controllerModelList[controllerModelId];
                                controller.Location = location;
                                controller.Model = controllerModel;
                            }

                            return controller;
                        }, parameters, splitOn: "LocationID, ID")
                    .AsConcurrentSortedList();
            }
        }

        /// <summary>
        /// The split on "ID" leaves the leading ControllerID as the mapper's first argument; each
        /// table's Controller is then set from controllerList.
        /// </summary>
        private ConcurrentSortedList<long, Table> ReadControllerTables(string sqlQuery, object parameters,
                                                                                 ConcurrentSortedList<long, Controller> controllerList)
            => Read<long, Table, Table>(
                sqlQuery,
                parameters,
                "ID",
                (controllerId, table) =>
                {
                    var controller = controllerList[controllerId];
                    table.Controller = controller;

                    return table;
                })
               .AsConcurrentSortedList();
        #endregion

        #region Public CRUD

        /// <summary>
        /// Upserts all locations in one MERGE keyed on brand and identification and writes the
        /// resulting database IDs and GUIDs back onto the objects. Returns false and leaves the
        /// objects unchanged if the statement throws. A matched row is set back to status 'Y' and
        /// keeps its ModifiedBy; a new row gets a fresh GUID, the process ID as creator and the
        /// fixed defaults listed in the insert.
        /// </summary>
        public bool WriteLocations(ICollection<Location> locations)
        {
            // Sorted by brand ID and identification so it can be paired index by index with the
            // OUTPUT rows, which are sorted by the same two values below. Both MERGE branches are
            // unconditional, so each source row produces one OUTPUT row and the two lists have
            // equal length when the statement succeeds.
            var locationList = locations
                .OrderBy(l => l.Brand.ID)
                .ThenBy(l => l.Identification)
                .AsList();

            List<LocationMergeModel> _locationResult = null;

            try
            {

				  // In the update, a Name that differs from the stored one replaces it; because <>
				  // against NULL is not true, a NULL incoming Name keeps the stored Name, and
				  // DisplayAs follows the same rule.
				  _locationResult = Read<LocationMergeModel>(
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
", SqlParameterFactory.LocationInsert(ProcessID, locations))
    .OrderBy(l => l.BrandID)
    .ThenBy(l => l.Identification)
    .AsList();

                LogTrace($"New locations ({locations.Count}) have been written.");
            }
            catch (Exception ex)
            {
                LogError($"New locations have not been written. Error message: {ex.Message}", ex);
                return false;
            }

            // Pairing by position: inputs (brand 1, "A"), (brand 1, "B"), (brand 2, "A") and the
            // OUTPUT rows sorted the same way line up, so the i-th object takes the i-th
            // LocationID and LocationGUID.
            for (var i = 0; i < locationList.Count; i++)
            {
                locationList[i].ID = _locationResult[i].LocationID;
                locationList[i].GUID = _locationResult[i].LocationGUID;
            }

            return true;
        }

        /// <summary>
        /// Upserts controllers keyed on model ID and location ID; matched rows are set back to
        /// status 'Y' and keep their stored name and display text, while new rows take both from
        /// the input and record the process ID as creator. Returns false and leaves the objects
        /// unchanged if the statement throws.
        /// </summary>
        public bool WriteControllers(ICollection<Controller> controllers)
        {

			ICollection<ControllerMergeModel> _controllerResult = null;

            try
            {
                _controllerResult = this.Read<ControllerMergeModel>(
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
    INSERTED.[LocationID]
    , INSERTED.[ModelID]
    , INSERTED.[ControllerID]
    , INSERTED.[ControllerGUID]
    , INSERTED.[Name];
", SqlParameterFactory.ControllerInsert(ProcessID, controllers));

                LogTrace($"New controllers ({controllers.Count}) have been written.");
            }
            catch (Exception ex)
            {
                LogError($"New controllers have not been written. Error message: {ex.Message}", ex);
                return false;
            }

            // Input objects are ordered by model ID and then location ID, the OUTPUT rows by the
            // same two columns, and IDs and GUIDs are copied across by position.
            var controllerList = controllers
                .OrderBy(c => c.Model.ID)
                .ThenBy(c => c.Location.ID)
                .AsList();

            var mergedControllers = _controllerResult
                .OrderBy(c => c.ModelID)
                .ThenBy(c => c.LocationID)
                .AsList();

            for (var i = 0; i < controllerList.Count; i++)
            {
                controllerList[i].ID = mergedControllers[i].ControllerID;
                controllerList[i].GUID = mergedControllers[i].ControllerGUID;
            }

            return true;
        }

        /// <summary>
        /// Upserts registers keyed on number, controller and model. On a match, Name and DisplayAs
        /// are refreshed only while ModifiedBy is null, 0 or 1: a row with ModifiedBy 5 keeps its
        /// stored names, while one with NULL takes the input Name and its upper-case form. Returns
        /// false if the statement throws.
        /// </summary>
        public bool WriteRegisters(ICollection<Register> registers)
        {

            ICollection<RegisterMergeModel> _registerResult = null;

			try
            {
                 

                 // New registers get the fixed RevenueID and ViewID shown, DisplayAs as the
                 // upper-cased Name, the process ID as creator and the current UTC time as
                 // creation time.
                 _registerResult = this.Read<RegisterMergeModel>(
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
    INSERTED.[ControllerID]
    ,INSERTED.[RegisterID]
    , INSERTED.[RegisterGUID]
    , INSERTED.[Number];",
                    SqlParameterFactory.RegisterInsert(ProcessID, registers));

                LogTrace($"New registers ({registers.Count}) have been written.");
            }
            catch (Exception ex)
            {
                LogError($"New registers have not been written. Error message: {ex.Message}", ex);
                return false;
            }

            // The input is ordered by the text form of Number and then controller ID, the OUTPUT
            // rows by their Number and controller ID; the loop assigns IDs and GUIDs by position
            // in those two orders.
            var registerList = registers
              .OrderBy(r => r.Number.ToString())
              .ThenBy(r => r.Controller.ID)
              .AsList();

            var mergedRegisters = _registerResult.OrderBy(r => r.Number) 
                .ThenBy(r => r.ControllerID)
                 .AsList();

            for (var i = 0; i < registerList.Count; i++)
            {
                registerList[i].ID = mergedRegisters[i].RegisterID;
                registerList[i].GUID = mergedRegisters[i].RegisterGUID;
            }

            return true;
        }

        /// <summary>
        /// Same upsert rules as WriteRegisters, applied to the sensor table: keyed on number,
        /// controller and model, names refreshed only while ModifiedBy is null, 0 or 1, and new
        /// rows given a fixed ViewID, upper-cased DisplayAs and a UTC creation time. Returns false
        /// if the statement throws.
        /// </summary>
        public bool WriteSensors(ICollection<Sensor> sensors)
        {

            ICollection<SensorMergeModel> _sensorResult = null;

            try
            {
                _sensorResult = this.Read<SensorMergeModel>(
            @"MERGE INTO
    [Sensor].[Sensors] AS [S]
USING
    @Sensors AS [T]
ON
    [S].[Number] = [T].[Number]
    AND
    [S].[ControllerID] = [T].[ControllerID]
    AND
    [S].[ModelID] = [T].[ModelID]
WHEN MATCHED THEN
    UPDATE
        SET
            [Status] = 'Y'
            , [ModifiedBy] = [S].[ModifiedBy]
            , [Name] = CASE WHEN ISNULL( [S].[ModifiedBy], 0 ) <= 1 THEN [T].[Name] ELSE [S].[Name] END
            , [DisplayAs] = CASE WHEN ISNULL( [S].[ModifiedBy], 0 ) <= 1 THEN UPPER( [T].[Name] ) ELSE [S].[DisplayAs] END
WHEN NOT MATCHED THEN
    INSERT
    (
        [SensorGUID]
        , [ModelID]
        , [ControllerID]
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
        , 1
        , [T].[Name]
        , UPPER( [T].[Name] )
        , [T].[Number]
        , 'Y'
        , @ProcessID
        ,GETUTCDATE()
    )
OUTPUT
    INSERTED.[ControllerID]
    ,INSERTED.[SensorID]
    ,INSERTED.[SensorGUID]
    ,INSERTED.[Name]
    ,INSERTED.[Number];",
                    SqlParameterFactory.SensorsInsert(ProcessID, sensors));

                LogTrace($"New sensors ({sensors.Count}) have been written.");
            }
            catch (Exception ex)
            {
                LogError($"New sensors have not been written. Error message: {ex.Message}", ex);
                return false;
            }

            // Ordered like the register input, by the text form of Number and then controller ID,
            // and paired by position with the OUTPUT rows sorted by Number and controller ID.
            var sensorList = sensors
              .OrderBy(r => r.Number.ToString())
              .ThenBy(r => r.Controller.ID)
              .AsList();

            var mergedSensor = _sensorResult.OrderBy(r => r.Number)
                .ThenBy(r => r.ControllerID)
                 .AsList();

            for (var i = 0; i < sensorList.Count; i++)
            {
                sensorList[i].ID = mergedSensor[i].SensorID;
                sensorList[i].GUID = mergedSensor[i].SensorGUID;
            }

            return true;
        }

        /// <summary>
        /// Upserts tables keyed on controller ID and name; a match overwrites DisplayAs,
        /// Identification and Number and stamps ModifiedOn with the UTC time and ModifiedBy with 1.
        /// Unlike the other writers it runs the statement through queryExecutor on a connection of
        /// its own, and it copies back only TableID because no GUID is output.
        /// </summary>
        public bool WriteTables(ICollection<Table> tables)
        {
            ICollection<TablesMergeModel> _tablesResult = null; 
            try
            {
                // Select is lazy, so the tuples are built only when the table parameter is
                // enumerated; that still happens inside this try, so a table without a Controller
                // makes the method return false.
                var tablesInput = tables.Select(t => (
                    t.Controller.ID,
                    t.Name,
                    t.DisplayAs,
                    t.Identification,
                    t.Number
                ));

                using (var connection = new SqlConnection(ConnectionString))
                {
                    _tablesResult = queryExecutor.ExecuteOver(
                        connection,
                        dbConnection =>
                            dbConnection.Query<TablesMergeModel>(
            @"MERGE [TableService].[Tables] T
    USING @Tables X
    ON T.ControllerID = X.ControllerID AND T.Name = X.Name
    WHEN MATCHED THEN
        UPDATE SET
            [DisplayAs] = X.[DisplayAs],
            Identification = X.[Identification],
            Number = X.[Number],
            ModifiedOn = GETUTCDATE(),
            ModifiedBy = 1
    WHEN NOT MATCHED THEN
        INSERT
        (
            TableGUID,
            ControllerID,
            [Name],
            DisplayAs,
            Identification,
            Number,
            Status
        )
        VALUES
        (
            NEWID(),
            X.ControllerID,
            X.[Name],
            X.[DisplayAs],
            X.[Identification],
            X.[Number],
            'Y'
        )
        OUTPUT
            INSERTED.[TableID],
            INSERTED.[ControllerID],
            INSERTED.[Name];",
                            new { Tables = AsTableValuedParameter(tablesInput, "[Parser].[Tables]") }
                            ).AsList());
                }
            }
            catch (Exception ex)
            {
                LogError($"New tables have not been written. Error message: {ex.Message}", ex);
                return false;
            }

            // Input and OUTPUT rows are both ordered by controller ID and then name, the MERGE
            // key, and paired by position; only ID is set on each table.
            var tableList = tables
             .OrderBy(t => t.Controller.ID)
             .ThenBy(t => t.Name)
             .AsList();

            var mergedTables = _tablesResult
                .OrderBy(t => t.ControllerID)
                .ThenBy(t => t.Name)
                 .AsList();

            for (var i = 0; i < tableList.Count; i++)
            {
                tableList[i].ID = mergedTables[i].TableID;
            }

            return true;
        }

        #endregion

        #region Query String

        /// <summary>
        /// BrandID is aliased to ID so Dapper fills the ID property; the NOLOCK hint used
        /// throughout these queries lets reads see uncommitted rows.
        /// </summary>
        private const string _SqlQueryBrandRead =
@"SELECT
	[BrandID] AS [ID]
    , [Name]
FROM
	[Brand].[Brands] WITH(nolock)
ORDER BY
    [BrandID] ASC;";

        /// <summary>
        /// Model rows carry only ID and name; the sensor and controller model queries below return
        /// the same shape from their own tables.
        /// </summary>
        private const string _SqlQueryRegisterModelRead =
@"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Register].[Models] with(nolock);";

        private const string _SqlQuerySensorModelRead =
@"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Sensor].[Models] with(nolock);";

        private const string _SqlQueryControllerModelRead =
@"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Controller].[Models] with(nolock);";


        private const string _SqlQueryLocationRead =
@"SELECT
    [BrandID]
    ,[LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , L.[Name]
    --, L.[UTC]
    , ISNULL( ATZ.UTC, L.[UTC] ) AS [Utc]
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
            [C].[ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
            AND
            --[R].[Status] = 'Y'
            --AND
            [R].[ModelID] IN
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

        private const string _SqlQueryLocationControllerRead =
@"
                SELECT
                    [ModelID]
                    , [LocationID]
                    ,[ControllerID] AS [ID]
                    , [ControllerGUID] AS [GUID]
                    , [Name]
                    , CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
                FROM
                    [Location].[Controllers] WITH(nolock)
                WHERE
                    [Status] <> 'N'
                    AND
                    [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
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

        /// <summary>
        /// TOP(1) with ORDER BY LocationID picks the active location with the lowest ID;
        /// Identification and TimezoneName come back as empty strings and UTC is the location's own
        /// value.
        /// </summary>
        private const string _SqlQueryLocationReadOneForRepository = @"SELECT TOP( 1 )
    [BrandID]
    , [LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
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
        /// Reads the controllers of that same lowest-ID active location; unlike the parser queries
        /// it excludes no controller models.
        /// </summary>
        private const string _SqlQueryLocationControllerReadOneForRepository = @"    SELECT
 [ModelID]
    , [LocationID]
    , [ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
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

        private const string _SqlQueryLocationControllerRegisterReadByControllerID = @"SELECT
        R.[ModelID]
        , R.[ControllerID]
        , R.[RegisterID] AS [ID]
	    , R.[RegisterGUID] AS [GUID]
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

        /// <summary>
        /// No status filter applies, so inactive locations are listed too; the SystemID expression
        /// does not depend on the row, so every row carries the same value.
        /// </summary>
        private const string _SqlQueryTableLocation = @"SELECT
            L.[LocationID]
            , ISNULL([BRITEFEN].[Config].[VariableBigInt]('SYSTEM','SystemID'),0) AS SystemID
            FROM [EZ360Objects].[Location].[Locations] L";

        private const string _SqlQueryIdentifiedLocationRead =
@"SELECT
                [BrandID]
                , [LocationID] AS [ID]
                , [LocationGUID] AS [GUID]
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

        /// <summary>
        /// Controllers outside the excluded models at the locations matched by the same pattern,
        /// with no parser filter and no ORDER BY.
        /// </summary>
        private const string _SqlQueryIdentifiedLocationControllerRead =
@"SELECT 
    [ModelID]
    , [LocationID]
    , [ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [Name]
    , CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
FROM
    [Location].[Controllers] WITH(nolock)
WHERE
    [Status] <> 'N'
    AND 
    [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
    AND [LocationID] IN 
    (
        SELECT
            [LocationID] 
        FROM [Location].[Locations] WITH(nolock)
        WHERE [Status] <> 'N'
        AND 
        [Identification] LIKE @IdentificationPattern
    )";

        private const string _SqlQueryIdentifiedLocationControllerRegisterRead =
@"SELECT
        R.[ModelID]
        , R.[ControllerID]
        , R.[RegisterID] AS [ID]
        , R.[RegisterGUID] AS [GUID]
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
    R.[Status] <> 'N'
    AND
    R.[ModelID] IN
    (
        SELECT
            [RM].[ModelID]
        FROM
            [Register].[Models] AS [RM] WITH(nolock)
        WHERE
            [RM].[Name] = @ParserName
    )
AND
    R.[ControllerID] IN
    (
        SELECT
            CS.[ControllerID]
        FROM
            [Location].[Controllers] AS [CS] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [CS].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Identification] LIKE @IdentificationPattern 
            AND [L].[Status] <> 'N'
            AND [CS].[Status] <> 'N'
            AND [CS].[ModelID] NOT IN (0, 10, 100)
        GROUP BY CS.[ControllerID]
    )";

        private const string _SqlQueryControllerTableRead =
@"SELECT
    [ControllerID]
    ,[TableID] AS [ID]
    , [Number]
    , [Name]
    , [DisplayAs]
    , [Identification]
FROM
    [TableService].[Tables] WITH(nolock)
WHERE
    [Status] = 'Y'
    AND
    [ControllerID] IN
    (
        SELECT [ID] FROM @Keys
    );";


        private const string _SqlQueryLocationRead_ByIds =
@"SELECT
    [BrandID]
    , [LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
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
            [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
            AND
            [LocationID] IN ( SELECT [ID] FROM @Keys )
    )
ORDER BY
    [LocationID] ASC;";

        /// <summary>
        /// Active controllers outside the excluded models at the keyed locations that are
        /// themselves active; no parser or register filter applies.
        /// </summary>
        private const string _SqlQueryLocationControllerRead_ByIds =
@"
SELECT
    [ModelID]
    , [LocationID]
    , [ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [Name]
    , CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
FROM
    [Location].[Controllers] WITH(nolock)
WHERE
    [Status] <> 'N'
    AND
    [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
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

        private const string _SqlQueryLocationControllerRegisterRead =
@"SELECT
        R.[ModelID]
        , R.[ControllerID]
        , R.[RegisterID] AS [ID]
        , R.[RegisterGUID] AS [GUID]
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
    R.[Status] <> 'N'
    AND
    R.[ModelID] IN
    (
        SELECT
            [RM].[ModelID]
        FROM
            [Register].[Models] AS [RM] WITH(nolock)
        WHERE
            [RM].[Name] = @ParserName
    )
    AND
    R.[ControllerID] IN
    (
        SELECT
            CS.[ControllerID]
        FROM
            [Location].[Controllers] AS [CS] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [CS].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Status] <> 'N'
            AND [CS].[Status] <> 'N'
            AND [CS].[ModelID] NOT IN (0, 10, 100)
        GROUP BY CS.[ControllerID]
    );";

        /// <summary>
        /// Every sensor model whose name contains the parser name is matched.
        /// </summary>
        private const string _SqlQueryLocationControllerReadBySensor =
@"
SELECT
    [ModelID]
    , [LocationID]
    ,[ControllerID] AS [ID]
    , [ControllerGUID] AS [GUID]
    , [Name]
    , CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL
FROM
    [Location].[Controllers] WITH(nolock)
WHERE
    [Status] <> 'N'
    AND
    [ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
    AND
    [ControllerID] IN
    (
        SELECT
            [ControllerID]
        FROM
            [Sensor].[Sensors] WITH(nolock)
        WHERE
            --[Status] = 'Y'
            --AND
            [ModelID] IN
            (
                SELECT
                    [ModelID]
                FROM
                    [Sensor].[Models] WITH(nolock)
                WHERE
                    [Name] LIKE '%'+@ParserName+'%'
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

        private const string _SqlQueryLocationReadBySensor =
@"SELECT
    [BrandID]
    ,[LocationID] AS [ID]
    , [LocationGUID] AS [GUID]
    , L.[Name]
    --, L.[UTC]
    , ISNULL( ATZ.UTC, L.[UTC] ) AS [Utc]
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
            [Sensor].[Sensors] AS [R] WITH(nolock)
                INNER JOIN
                    [Location].[Controllers] AS [C] WITH(nolock)
                        ON
                            [R].[ControllerID] = [C].[ControllerID]
        WHERE
            [C].[Status] <> 'N'
            AND
            [C].[ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
            AND
            [R].[ModelID] IN
            (
                SELECT
                    [ModelID]
                FROM
                    [Sensor].[Models] WITH(nolock)
                WHERE
                    [Name] LIKE '%'+@ParserName+'%'
            )
    )
ORDER BY
    [LocationID] ASC;";

        /// <summary>
        /// Reads sensors whose model name contains the parser name, under active controllers and
        /// locations. The caller's controller list must hold every such controller.
        /// </summary>
        private const string _SqlQueryLocationControllerSensorRead =
@"SELECT
        S.[ModelID]
        , S.[ControllerID]
        , S.[SensorID] AS [ID]
        , S.[SensorGUID] AS [GUID]
        , S.[Name]
    FROM
        [Sensor].[Sensors] S WITH(nolock) 
WHERE
    S.[Status] <> 'N'
    AND
    S.[ModelID] IN
    (
        SELECT
            [ModelID]
        FROM
            [Sensor].[Models] WITH(nolock)
        WHERE
            [Name] LIKE '%'+@ParserName+'%'
    )
    AND
    S.[ControllerID] IN
    (
        SELECT
            CS.[ControllerID]
        FROM
            [Location].[Controllers] AS [CS] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [CS].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Status] <> 'N'
            AND [CS].[Status] <> 'N'
            AND [CS].[ModelID] NOT IN (0, 10, 100)
        GROUP BY CS.[ControllerID]
    );";

        private const string _SqlQueryRegisterReadByKeys =
@"SELECT
    R.[ModelID]
        , R.[ControllerID]
        , R.[RegisterID] AS [ID]
        , R.[RegisterGUID] AS [GUID]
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
    R.[RegisterID] IN
    (
        SELECT [ID] FROM @Keys
    )
    AND
    R.[ControllerID] IN
    (
        SELECT
            CS.[ControllerID]
        FROM
            [Location].[Controllers] AS [CS] WITH(nolock)
                INNER JOIN [Location].[Locations] AS [L] ON [CS].[LocationID] = [L].[LocationID]
        WHERE
            [L].[Status] <> 'N'
            AND [CS].[Status] <> 'N'
            AND [CS].[ModelID] NOT IN (0, 10, 100)
        GROUP BY CS.[ControllerID]
    );";

        private const string _SqlQueryCameraReadByKeys =
@"SELECT
                  [CameraID] as ID
                  ,[Number]
                  ,[VideoHQ]
                  ,[VideoLQ]
              FROM [EZ360Objects].[Camera].[Cameras] WITH(nolock) 
            WHERE
                [CameraID] IN
                (
                    SELECT [ID] FROM @Keys
                )";

        #endregion

    }
}
