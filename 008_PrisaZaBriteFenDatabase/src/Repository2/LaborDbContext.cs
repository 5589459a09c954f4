/*
 * Loads active employees and managers for the repository's locations, and writes employees,
 * managers, time clocks and employee events back to the employee tables with SQL MERGE and UPDATE
 * statements. Each write sends its objects as a table-valued parameter built by
 * SqlParameterFactory, reads back rows from the statement's OUTPUT clause, and copies the returned
 * database IDs onto the in-memory objects. Most of that pairing works by sorting both sides on the
 * same keys and matching them by position, so each sort on the objects has to stay in step with
 * the sort on the returned rows. Exceptions are caught, logged and turned into a false result.
 * WriteTimeClocks stops at the first failing step, while WriteEmployeeEvents keeps going and
 * reports failure at the end. UpdateRepository and GetEmployeeById resolve location IDs against
 * repository.Locations, so locations must be loaded before these methods are called.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.EmployeeEvents;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.TimeClocks;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Database context for the employee and attendance tables, built on DbContext, which supplies
    /// Read, Execute, logging, ProcessID and ParserType.
    /// </summary>
    public class LaborDbContext : DbContext
    {
        /// <summary>
        /// Passes every setting through unchanged and adds the fixed name "Labor" for the base
        /// context.
        /// </summary>
        public LaborDbContext( long processID, string connectionString, int commandTimeout,
            int commandTimeoutInterval, ParserType parserType,
            int databaseConnectionTries, int delayAfterDatabaseError )
            : base( processID, connectionString, commandTimeout, commandTimeoutInterval, parserType, "Labor",
                databaseConnectionTries, delayAfterDatabaseError ) { }

        /// <summary>
        /// Replaces the repository's employee and manager lists with the active rows stored for the
        /// repository's current locations.
        /// </summary>
        public void UpdateRepository( Objects.Repository repository )
        {
            LogInformation( "Repository is being updated." );

            // The query filters on repository.Locations.Keys, so every LocationID it returns is
            // already a key there and the lookup in the lambda cannot miss. The "ID" argument
            // marks where the row splits: the leading LocationID becomes the lambda's first value,
            // and the columns from ID onward fill the Employee.
            SortedList<long, Employee> employees = Read<long, Employee, Employee>(
                @"SELECT
    [LocationID]
    ,[EmployeeID] AS [ID]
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
    );",
                    SqlParameterFactory.Keys( ProcessID, repository.Locations.Keys ),
                    "ID",
                    ( locationId, employee ) =>
                    {
                        Location location = repository.Locations[locationId];

                        // Links the employee to the repository's existing Location object rather
                        // than to a new copy.
                        employee.Location = location;

                        return employee;
                    } )
                .AsSortedList();


            // Clear runs only after the read has finished, so a failing query leaves the previous
            // employees in place.
            repository.Employees.Clear();

            // Employees are already replaced at this point, so a failure in the manager query
            // below leaves new employees alongside the old managers.
            employees.ForEach( l => repository.Employees.Add( l.Key, l.Value ) );

            // Same query shape as the employee read, but it selects IsManager = 1 rows and does
            // not fetch DisplayAs.
            SortedList<long, Manager> managers = Read<long, Manager, Manager>(
                    @"SELECT
    [LocationID]
    , [EmployeeID] AS [ID]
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
    );",
                    SqlParameterFactory.Keys( ProcessID, repository.Locations.Keys ),
                    "ID",
                    ( locationId, manager ) =>
                    {
                        Location location = repository.Locations[locationId];

                        manager.Location = location;

                        return manager;
                    } )
                .AsSortedList();

            // Like the employee list, the manager list is cleared only after its query has
            // succeeded.
            repository.Managers.Clear();

            managers.ForEach( l => repository.Managers.Add( l.Key, l.Value ) );

            LogInformation( $"Employees: {employees.Count}" );
            LogInformation( $"Managers: {managers.Count}" );

            LogInformation( "Repository has been updated." );
        }

        /// <summary>
        /// Inserts employees that are new for their location and number, refreshes the names of
        /// existing ones, and sets each object's ID to its row's EmployeeID. Returns false, leaving
        /// IDs untouched, when the statement throws.
        /// </summary>
        public bool WriteEmployees( ICollection<Employee> employees )
        {
            ICollection<EmployeeMergeModel> newEmployees = null;

            try
            {
                // The match uses Number and LocationID only, so an existing row with that number
                // at that location is updated whatever its manager flag. In a MERGE, INSERTED also
                // holds updated rows, so matched and newly inserted employees both come back with
                // their EmployeeID.
                newEmployees = Read<EmployeeMergeModel>(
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
",
                            SqlParameterFactory.EmployeesInsert( ProcessID, employees) );

                // The logged count is the number of employees sent, not the number of rows
                // inserted.
                LogTrace( $"New employees ({employees.Count}) have been written." );
            }
            catch( Exception ex)
            {
                LogError( $"New employees have not been written. Error message: {ex.Message}", ex);

                return false;
            }

            // Pairing by position relies on the OUTPUT returning exactly one row per employee
            // sent, sorted on the same two keys. For example, inputs (location 2, number 15) and
            // (location 1, number 7) both sort to (1, 7) then (2, 15) on each side, so each object
            // receives its own row's ID.
            List<Employee> orderedEmployees = employees
                .OrderBy( e => e.Location.ID )
                .ThenBy( e => e.Number )
                .AsList();

            List<EmployeeMergeModel> insertedEmployees = newEmployees
                .OrderBy( e => e.LocationID )
                .ThenBy( e => e.Number )
                .AsList();

            for( int i = 0; i < orderedEmployees.Count; i++ )
            {
                // Overwrites the ID for every employee, including ones that already existed, with
                // the EmployeeID found or created by the MERGE.
                orderedEmployees[i].ID = insertedEmployees[i].EmployeeID;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as WriteEmployees for managers. The match also requires IsManager = 1, and
        /// inserted rows get that flag set.
        /// </summary>
        public bool WriteManagers( ICollection<Manager> managers )
        {
            ICollection<EmployeeMergeModel> newManagers = null;

            try
            {
                // WHEN MATCHED sets ModifiedBy to its current value, so existing managers keep
                // their stored data. They still appear in OUTPUT, and that is how their IDs come
                // back.
                newManagers = Read<EmployeeMergeModel>(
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
",
                            SqlParameterFactory.ManagersInsert( ProcessID, managers) );
                LogTrace( $"New managers ({managers.Count}) have been written." );
            }
            catch( Exception ex )
            {
                LogError( $"New managers have not been written. Error message: {ex.Message}", ex);

                return false;
            }

            // As with employees, both sides are ordered by location then number, and the IDs are
            // paired by index.
            List<Manager> orderedManagers = managers
                .OrderBy( e => e.Location.ID )
                .ThenBy( e => e.Number )
                .AsList();

            List<EmployeeMergeModel> insertedEmployees = newManagers
                .OrderBy( e => e.LocationID )
                .ThenBy( e => e.Number )
                .AsList();

            for( int i = 0; i < orderedManagers.Count; i++ )
            {
                orderedManagers[i].ID = insertedEmployees[i].EmployeeID;
            }

            return true;
        }

        /// <summary>
        /// Splits the time clocks into three groups and writes each group with its own statement:
        /// complete in/out pairs, lone clock-ins, and lone clock-outs. The first failing group
        /// makes the method return false, and any later groups are not written.
        /// </summary>
        public bool WriteTimeClocks( ICollection<TimeClock> timeClocks )
        {
            // Entries with both times are collapsed on ClockIn, ClockOut, Employee and Register,
            // and the first entry of each group is kept. Later duplicates therefore never receive
            // an ID.
            ICollection<TimeClock> aloneInClocks =
                timeClocks
                    .Where( t => t.HasClockIN_OUT )
                    .GroupBy( c => new { c.ClockIn, c.ClockOut, c.Employee, c.Register } )
                    .Select( c => c.First() )
                    .AsList();

            // Lone clock-ins are collapsed on LocalTime, Employee and Register. An entry that is
            // neither CLOCK_IN nor CLOCK_OUT and lacks both times falls into none of the three
            // groups.
            ICollection<TimeClock> queueIn =
                timeClocks
                    .Where( t => t.Type == TimeClockType.CLOCK_IN &&
                                 t.HasClockIN_OUT == false )
                    .GroupBy( c => new { c.LocalTime, c.Employee, c.Register } )
                    .Select( c => c.First() )
                    .AsList();

            ICollection<TimeClock> queueOut =
                timeClocks
                    .Where( t => t.Type == TimeClockType.CLOCK_OUT &&
                                 t.HasClockIN_OUT == false )
                    .GroupBy( c => new { c.LocalTime, c.Employee, c.Register } )
                    .Select( c => c.First() )
                    .AsList();

            // Each group is skipped when empty, so no statement is sent for it.
            if( aloneInClocks.Any() )
            {
                ICollection<TimeClockMergeModel> attendances = null;

                try
                {
                    // Matches on employee, register and ClockIn, and overwrites ClockOut on an
                    // existing row. Both updated and inserted rows appear in OUTPUT, which gives
                    // one result row per entry sent.
                    attendances = Read<TimeClockMergeModel>( @"MERGE INTO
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
                , [INSERTED].[Description];",
                        SqlParameterFactory.TimeClocksUpdate( ProcessID, aloneInClocks) );

                    LogInformation( $"New time clocks ({aloneInClocks.Count}) have been written" );
                }
                catch( Exception ex )
                {
                    LogError( $"New time clocks have not been written. Error message: {ex.Message}", ex);

                    return false;
                }

                // This ORDER BY mirrors SortTimeClocks key for key, so the returned attendance
                // rows and the sent clocks line up by index.
                List<TimeClockMergeModel> updatedAttendances = attendances
                    .OrderBy( t => t.EmployeeID )
                    .ThenBy( t => t.RegisterID )
                    .ThenBy( t => t.BusinessDayKey )
                    .ThenBy( t => t.ClockIn )
                    .ThenBy( t => t.Description )
                    .AsList();

                List<TimeClock> sortedTimeClocks = SortTimeClocks( aloneInClocks);

                for( int i = 0; i < sortedTimeClocks.Count; i++ )
                {
                    // Index pairing assumes the OUTPUT row count equals aloneInClocks.Count.
                    sortedTimeClocks[i].ID = updatedAttendances[i].EmployeeAttendanceID;
                }
            }

            if( queueIn.Any() )
            {
                ICollection<TimeClockMergeModel> attendances = null;

                try
                {
                    // Unlike the pair statement, this match also requires BusinessDayKey and
                    // Description, and no ClockOut is written. A matched row only has its
                    // modification fields touched, but it still returns its ID.
                    attendances = Read<TimeClockMergeModel>( @"MERGE INTO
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
    [E].[ClockIn] = [T].[ClockIn]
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
        , [ClockIn]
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
;",
                        SqlParameterFactory.TimeClocksUpdate( ProcessID, queueIn) );

                    LogTrace( $"New time clocks (CLOCK_IN) ({queueIn.Count}) have been written." );
                }
                catch( Exception ex )
                {
                    LogError( $"New time clocks (CLOCK_IN) have not been written. Error message: {ex.Message}", ex);

                    return false;
                }

                // The clocks and the returned rows are sorted on the same five keys before IDs are
                // assigned by position.
                List<TimeClock> sortedTimeClocks = SortTimeClocks( queueIn);

                List<TimeClockMergeModel> updatedAttendances = attendances
                    .OrderBy( t => t.EmployeeID )
                    .ThenBy( t => t.RegisterID )
                    .ThenBy( t => t.BusinessDayKey )
                    .ThenBy( t => t.ClockIn )
                    .ThenBy( t => t.Description )
                    .AsList();

                for( int i = 0; i < sortedTimeClocks.Count; i++ )
                {
                    sortedTimeClocks[i].ID = updatedAttendances[i].EmployeeAttendanceID;
                }
            }

            // Clock-outs do not insert rows. They close an existing attendance row, and which row
            // counts as a candidate depends on the parser type.
            if( queueOut.Any() )
            {
                string updateSQL;

                switch( ParserType )
                {
                    // TEXTFILE pairs each clock-out with the lowest attendance ID for that
                    // employee and Description that has any ClockIn. Rows that are already closed,
                    // or that started later, are not excluded.
                    case ParserType.TEXTFILE:
                        updateSQL = @"UPDATE EA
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
                        break;
                    // TOAST and HARBGEMS accept only open rows with the same Description whose
                    // ClockIn is earlier than the clock-out and fewer than 24 DATEDIFF hours
                    // before it. DATEDIFF counts hour boundaries, so an in at 23:50 and an out at
                    // 23:10 the next day gives 24 and is rejected.
                    case ParserType.TOAST:
                    case ParserType.HARBGEMS:
                        updateSQL = @"UPDATE EA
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
    AND T.[Description] = M.[Description]
    GROUP BY T.[Time], T.EmployeeID, T.[Description]
) T 
ON EA.EmployeeAttendanceID = T.EmployeeAttendanceID";
                        break;
                    // Any other parser uses the same time rules as TOAST and HARBGEMS, but without
                    // requiring the Description to match.
                    default:
                        // MIN(EmployeeAttendanceID) chooses the oldest candidate row when several
                        // qualify. A clock-out with no candidate yields no OUTPUT row.
                        updateSQL = @"UPDATE EA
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
                        break;
                }

                ICollection<TimeClockMergeModel> insertedTimeClocks = null;

                try
                {
                    // The same parameter factory as the other groups supplies @Timeclocks,
                    // including the Time column that these UPDATE statements use.
                    insertedTimeClocks = Read<TimeClockMergeModel>( updateSQL,
                        SqlParameterFactory.TimeClocksUpdate( ProcessID, queueOut) );

                    LogTrace( $"New time clocks (CLOCK_OUT) ({queueOut.Count}) have been written." );
                }
                catch( Exception ex )
                {
                    LogError( $"New time clocks (CLOCK_OUT) have not been written. Error message: {ex.Message}", ex);

                    return false;
                }

                // Rows come back only for closed attendances, so the IDs are matched by content
                // rather than by position.
                foreach( TimeClockMergeModel insertedTimeClock in insertedTimeClocks)
                {
                    // Matches on employee and business day. A null Description on either side
                    // counts as a match, and when several clocks match, the first one gets the ID.
                    TimeClock timeClock = queueOut
                        .FirstOrDefault( tc => tc.Employee.ID == insertedTimeClock.EmployeeID &&
                                               tc.BusinessDayKey == insertedTimeClock.BusinessDayKey &&
                                               ( tc.Description == null ||
                                                 insertedTimeClock.Description == null ||
                                                 tc.Description.Equals( insertedTimeClock.Description) ) );

                    // Clock-outs with no returned row keep their current ID.
                    if( timeClock != null )
                    {
                        timeClock.ID = insertedTimeClock.EmployeeAttendanceID;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Loads one active non-manager employee by ID. Returns null when no such row exists,
        /// including when the ID belongs to a manager.
        /// </summary>
        public Employee GetEmployeeById( Objects.Repository repository, long key, DBOption option )
        {
            return Read<long, Employee, Employee>(
                        @"SELECT
    [LocationID]
    , [EmployeeID] AS [ID]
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
    );",
                        SqlParameterFactory.ObjectsByIds( ProcessID, new[] { key } ),
                        "ID",
                        ( locationId, employee ) =>
                        {
                            // An employee whose location is not in the repository is still
                            // returned, with Location left null.
                            Location location = null;

                            if( repository.Locations.ContainsKey( locationId ) )
                            {
                                location = repository.Locations[locationId];
                            }
                            else
                            {
                                employee.Location = null;
                            }

                            employee.Location = location;

                            return employee;
                        } )
                .FirstOrDefault();
        }


        /// <summary>
        /// Updates attendance rows from clock-in and clock-out events, then writes every event to
        /// the event table. Each step's failure is logged and recorded in the result, but later
        /// steps still run.
        /// </summary>
        public bool WriteEmployeeEvents( ICollection<EmployeeEvent> employeeEvents )
        {
            // Only events with a TimeClock are used for attendances. They are sorted by
            // Description so they can be paired with the returned rows sorted by Key.
            List<EmployeeEvent> inEvents = employeeEvents
                .Where( e => e.TimeClock != null)
                .Where( e => e.Type == EmployeeEventType.AUTOCLOCKIN ||
                             e.Type == EmployeeEventType.CLOCKIN )
                .OrderBy( e => e.Description )
                .AsList();

            List<EmployeeEvent> outEvents = employeeEvents
                .Where( e => e.TimeClock != null)
                .Where( e => e.Type == EmployeeEventType.AUTOCLOCKOUT ||
                             e.Type == EmployeeEventType.CLOCKOUT )
                .AsList();

            // Starts as true and only changes to false, so any single failing step makes the whole
            // call report failure.
            bool success = true;

            if( inEvents.Any() )
            {
                ICollection<KeyValuePair<string, long>> attendanceIds = null;

                try
                {
                    // The match uses MatchingKey, but OUTPUT returns the source Description as
                    // Key. Matched and inserted rows both output their attendance ID, and an
                    // inserted row takes the event's Date as its ClockIn.
                    attendanceIds = Read<long, string, KeyValuePair<string, long>>(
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
",
                        SqlParameterFactory.AttendancesUpdate( ProcessID, inEvents),
                        "Key",
                        ( attendanceId, matchingKey ) =>
                        {
                            // The "Key" split gives the leading ID column first and the key string
                            // second. They are stored as a pair keyed by the string.
                            return new KeyValuePair<string, long>( matchingKey, attendanceId );
                        } );

                    LogTrace( $"Employee attendances (clock in) ({inEvents.Count}) have been updated using employee events." );
                }
                catch( Exception ex )
                {
                    LogError( $"Employee attendances (clock in) have not been updated. Error message: {ex.Message}", ex);

                    success = false;
                }

                // A failed read leaves attendanceIds null, so no IDs are assigned.
                if( attendanceIds != null )
                {
                    // Both lists use the default string ordering on Description and Key. For
                    // example, descriptions "B" and "A" become A, B on each side, and index i
                    // links each event to its own row.
                    List<KeyValuePair<string, long>> orderedAttendanceIds = attendanceIds
                        .OrderBy( e => e.Key )
                        .AsList();

                    for( int i = 0; i < inEvents.Count; i++ )
                    {
                        // The attendance ID is copied onto both the event and its TimeClock.
                        inEvents[i].ID = orderedAttendanceIds[i].Value;
                        inEvents[i].TimeClock.ID = orderedAttendanceIds[i].Value;
                    }


                }
            }


            if( outEvents.Any() )
            {
                try
                {
                    // This MERGE has no WHEN NOT MATCHED clause, so clock-outs never create
                    // attendance rows. Events with no matching open row produce no output.
                    ICollection<KeyValuePair<string, long>> attendances = Read<long, string, KeyValuePair<string, long>>(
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
        ,[T].[MatchingKey] AS [Key]
;
",
                        SqlParameterFactory.AttendancesUpdate( ProcessID, outEvents),
                        "Key",
                        ( attendanceId, matchingKey ) =>
                        {
                            return new KeyValuePair<string, long>( matchingKey, attendanceId );
                        } );

                    LogTrace( $"Employee attendances (clock out) ({outEvents.Count}) have been updated using employee events." );

                    foreach( KeyValuePair<string, long> attendance in attendances)
                    {
                        // The OUTPUT exposes the deleted row's ID. For an UPDATE this is the same
                        // attendance row, and it is matched back by MatchingKey. Only events whose
                        // MatchingKey equals the returned key get an ID. The returned key comes
                        // from T.MatchingKey.
                        EmployeeEvent employeeEvent = outEvents
                            .FirstOrDefault( a => a.MatchingKey == attendance.Key);

                        if( employeeEvent != null )
                        {
                            // Outputs and the loop run inside the try, so a read failure skips
                            // every ID assignment for clock-outs.
                            employeeEvent.ID = attendance.Value;
                        }
                    }
                }
                catch( Exception ex)
                {
                    LogError( $"Employee attendances (clock out) have not been updated. Error message: {ex.Message}", ex);

                    success = false;
                }
            }

            // Runs after both attendance steps, which is where events receive their ID values. It
            // runs even when an earlier step failed, and it covers every event passed in,
            // including those without a TimeClock.
            try
            {
                // An event row is matched on employee, day, register, type, date and description.
                // A matched row only has its EmployeeAttendanceID and modification fields
                // refreshed.
                Execute( @"MERGE INTO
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
", SqlParameterFactory.AttendancesUpdate( ProcessID, employeeEvents) );

                LogTrace( $"New employee events({employeeEvents.Count}) have been written" );
            }
            catch( Exception ex )
            {
                LogError( $"New employee events have not been written. Error message: {ex.Message}", ex);

                success = false;
            }

            return success;
        }

        /// <summary>
        /// Sorts time clocks by employee ID, register ID, business day, ClockIn and Description.
        /// Its key order must stay identical to the ORDER BY applied to the returned attendance
        /// rows in WriteTimeClocks, or IDs are paired with the wrong clocks.
        /// </summary>
        private static readonly Func<ICollection<TimeClock>, List<TimeClock>> SortTimeClocks = 
            ( ICollection<TimeClock> timeClocks ) =>
        {
            return timeClocks
                .OrderBy( t => t.Employee.ID )
                .ThenBy( t => t.Register.ID )
                .ThenBy( t => t.BusinessDayKey )
                .ThenBy( t => t.ClockIn )
                .ThenBy( t => t.Description )
                .AsList();
        };
    }
}
