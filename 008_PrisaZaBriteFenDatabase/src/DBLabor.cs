/*
 * Reads active employees and managers for a repository's locations, and writes employees,
 * managers, time clocks and employee events into the Employee schema with MERGE and UPDATE
 * statements. Every write goes through the base class's Write, which takes the SQL, a table
 * parameter built by PARAMS.Prepare from the batch, and usually a FACTORY.Update action with the
 * same batch. Write<T> picks a path from the runtime type of the sequence. Time clocks are written
 * in three passes: paired in/out, lone clock-ins, then lone clock-outs. Employee events first
 * create or close attendance rows and then are stored themselves; UpdateEmployeeAttendances later
 * corrects those rows through the stored events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.EmployeeEvents;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.TimeClocks;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Labor data access built on DB. It relies on the base class for ProcessID, ParserType, the
    /// logger, ReadList and Write.
    /// </summary>
    public class DBLabor : DB
    {
        /// <summary>
        /// Runtime class name, used as the prefix of every log message. Because it comes from
        /// GetType(), a subclass logs its own name.
        /// </summary>
        private string type;

        public DBLabor
            (
            DBID id,
            long processID,
            string connectionString, int delayAfterError,
            int commandTimeout, int commandTimeoutInterval,
            ParserType parserType
            )
            : base
            (
                id: id,
                processID: processID,
                connectionString: connectionString, delayAfterError: delayAfterError, commandTimeout: commandTimeout, commandTimeoutInterval: commandTimeoutInterval,
                parserType: parserType
            )
        {
            // GetType() returns the runtime type, so this is the most derived class name, not
            // always "DBLabor".
            this.type = this.GetType().Name;
        }

        public void UpdateRepository(Repository repository, ParserType parserType)
        {
            // This method logs with the parserType argument, while the write methods log with the
            // base class's ParserType.
            this.logger.Information(string.Format("{0}: Repository is being updated.", this.type), parserType, this.ProcessID);

            var locations = repository.Locations;

            // Only rows with Status 'Y' and IsManager = 0 are read. The location filter is the
            // @Keys table parameter built from locations.Keys, so an empty location dictionary
            // yields an empty @Keys and no rows. EmployeeID is aliased to ID for the factory.
            var employees = this.ReadList
                (
                    factory: FACTORY.Create<Employee, Location>,
                    sqlCommand: @"SELECT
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
	);",
                    list: locations,
                    parameters: PARAMS.Prepare<long>(this.ProcessID, locations.Keys)
                );
            // Count is the number of rows ReadList returned for all locations together, not for
            // each location.
            this.logger.Information(string.Format("{0}: Employees: {1}", this.type, employees.Count), parserType, this.ProcessID);

            // This is the same filter with IsManager = 1. Unlike the employee query, EmployeeID
            // keeps its own name here, LocationID comes first, and DisplayAs is not read.
            var managers = this.ReadList
                (
                    factory: FACTORY.Create<Manager, Location>,
                    sqlCommand: @"SELECT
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
	            );",
                    list: locations,
                    parameters: PARAMS.Prepare<long>(this.ProcessID, locations.Keys)
                );
            // The manager count is logged on its own, so the two counts together give every active
            // employee read for these locations.
            this.logger.Information(string.Format("{0}: Managers: {1}", this.type, managers.Count), parserType, this.ProcessID);

            this.logger.Information(string.Format("{0}: Repository has been updated.", this.type), parserType, this.ProcessID);
        }

        /// <summary>
        /// Chooses a SQL path by pattern matching on the sequence. IEnumerable&lt;T&gt; is
        /// covariant, so a list typed with a subclass still matches its base case. The first
        /// matching case wins. The method returns false unless a path sets the result, and it
        /// throws for any other DBObject type.
        /// </summary>
        public bool Write<T>(IEnumerable<T> list) where T : DBObject
        {
            // Stays false when no branch writes anything. An all-empty TimeClock batch, for
            // example, returns false.
            bool result = false;

            switch (list)
            {
                case IEnumerable<Employee> employees:
                    {
                        // Employees match on Number plus LocationID only; IsManager is not
                        // checked, so an existing manager row with the same number and location is
                        // matched too. Matched rows get Name upper-cased and DisplayAs set to the
                        // raw name: "Ann Lee" becomes Name "ANN LEE" and DisplayAs "Ann Lee".
                        // ModifiedBy is set to its own value. New rows start with LaborRate 0,
                        // Status 'Y' and CreatedBy set to the process ID. OUTPUT returns the ID,
                        // Number and LocationID of each inserted or updated row.
                        result = this.Write<Employee>
                        (
                            action: FACTORY.Update<Employee>,
                            sqlCommand: @"MERGE INTO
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
                            parameters: PARAMS.Prepare<Employee>(this.ProcessID, employees),
                            list: employees
                        );
                        // Count() enumerates the employees sequence a second time, after Prepare
                        // has already read it.
                        if (result)
                        {
                            this.logger.Trace(string.Format("{0}: New employees ({1}) have been written.", this.type, employees.Count()), this.ParserType, this.ProcessID);
                        }
                        else
                        {
                            this.logger.Error(string.Format("{0}: New employees have not been written.", this.type), this.ParserType, this.ProcessID, null);
                        }
                        break;
                    }
                case IEnumerable<Manager> managers:
                    {
                        // Managers also require IsManager = 1 in the match. A non-manager row with
                        // the same Number and LocationID therefore does not match, and a separate
                        // manager row is inserted. Matched rows only get ModifiedBy set to itself,
                        // so names and DisplayAs of existing managers are never refreshed here.
                        result = this.Write<Manager>
                        (
                            action: FACTORY.Update<Manager>,
                            sqlCommand: @"MERGE INTO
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
                            parameters: PARAMS.Prepare<Manager>(this.ProcessID, managers),
                            list: managers
                        );
                        // The result of this write decides the log level and becomes the method's
                        // return value.
                        if (result)
                        {
                            this.logger.Trace(string.Format("{0}: New managers ({1}) have been written.", this.type, managers.Count()), this.ParserType, this.ProcessID);
                        }
                        else
                        {
                            this.logger.Error(string.Format("{0}: New managers have not been written.", this.type), this.ParserType, this.ProcessID, null);
                        }
                        break;
                    }

                // Events are split into three disjoint groups by HasClockIN_OUT and Type. Each
                // group is deduplicated with GroupBy on an anonymous key and keeps the first item
                // of each group. The key's members are compared with their own Equals, so Employee
                // and Register count as equal only if their Equals says so. Events that have
                // neither a paired in/out nor a CLOCK_IN or CLOCK_OUT type fall into no group.
                case IEnumerable<TimeClock> events:
                    {
                        // Time Clock IN - OUT (Clock IN / Clock OUT)
                        var timeClocks_INOUT = events
                            .Where(x => x.HasClockIN_OUT)
                            .GroupBy(c => new { c.ClockIn, c.ClockOut, c.Employee, c.Register })
                            .Select(c => c.First())
                            .ToList();

                        // Two events with the same ClockIn, ClockOut, Employee and Register
                        // collapse into one row, and the first one in input order is kept. An
                        // empty group skips its SQL entirely.
                        if (timeClocks_INOUT.Any())
                        {
                            // Paired events match attendance rows on EmployeeID, RegisterID and
                            // ClockIn. A matched row gets its ClockOut from the batch, so
                            // resending a pair after its clock-out changed updates the same row.
                            // An unmatched pair inserts a row with both times and IsManualIn and
                            // IsManualOut set to 0.
                            result = this.Write<TimeClock>
                                         (
                                             action: FACTORY.Update<TimeClock>,
                                             sqlCommand: @"MERGE INTO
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
                                             parameters: PARAMS.Prepare<TimeClock>(this.ProcessID, timeClocks_INOUT),
                                             list: timeClocks_INOUT
                                         );

                            if (result)
                            {
                                this.logger.Trace(string.Format("{0}: New time clocks ({1}) have been written.", this.type, timeClocks_INOUT.Count()), this.ParserType, this.ProcessID);
                            }
                            else
                            {
                                this.logger.Error(string.Format("{0}: New time clocks have not been written.", this.type), this.ParserType, this.ProcessID, null);
                                // A failed pass returns at once, so the manual clock-in and
                                // clock-out passes are not attempted.
                                return false;
                            }
                        }

                        // ================================================================================================
                        // Time Clock IN - OUT (MANUAL_IN / MANUAL_OUT) 
                        var timeClocks_INOUT_Manual = events
                            .Where(x => x.Type == TimeClockType.CLOCK_IN && !x.HasClockIN_OUT)
                            .GroupBy(c => new { c.LocalTime, c.Employee, c.Register })
                            .Select(c => c.First())
                            .ToList();

                        // Lone CLOCK_IN events are deduplicated by LocalTime, Employee and
                        // Register instead of by the in/out pair.
                        if (timeClocks_INOUT_Manual.Any())
                        {
                            // Matching here also needs BusinessDayKey and Description, with the
                            // event's Time compared to ClockIn. A matched row only gets its
                            // modification columns touched. Inserted rows have ClockIn taken from
                            // Time and no ClockOut, so they stay open until a clock-out pass fills
                            // them.
                            result = this.Write<TimeClock>
                                         (
                                             action: FACTORY.Update<TimeClock>,
                                             sqlCommand: @"MERGE INTO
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




;",
                                             parameters: PARAMS.Prepare<TimeClock>(this.ProcessID, timeClocks_INOUT_Manual),
                                             list: timeClocks_INOUT_Manual
                                         );

                            if (result)
                            {
                                this.logger.Trace(string.Format("{0}: New time clocks (CLOCK_IN) ({1}) have been written.", this.type, timeClocks_INOUT_Manual.Count()), this.ParserType, this.ProcessID);
                            }
                            else
                            {
                                this.logger.Error(string.Format("{0}: New time clocks (CLOCK_IN) have not been written.", this.type), this.ParserType, this.ProcessID, null);
                                // This failure also stops the method before clock-outs. Clock-outs
                                // depend on the open rows this pass inserts, so the order of the
                                // three passes matters.
                                return false;
                            }
                        }

                        // ================================================================================================
                        // Time Clock OUT / CLOCK_OUT

                        var timeClocks_OUT_Manual = events
                            .Where(x => x.Type == TimeClockType.CLOCK_OUT && !x.HasClockIN_OUT)
                            .GroupBy(c => new { c.LocalTime, c.Employee, c.Register })
                            .Select(c => c.First())
                            .ToList();

                        // Lone CLOCK_OUT events never insert rows; they only set ClockOut on
                        // attendance rows that already exist.
                        if (timeClocks_OUT_Manual.Any())
                        {
                            // Only the two switch branches set q. Any ParserType other than
                            // VERIFONE takes the default query.
                            string q = "";
                            switch (this.ParserType)
                            {
                                // For VERIFONE, the candidate rows are the employee's attendances
                                // with a non-null ClockIn and the same Description as the event.
                                // The open-row, ordering and 24-hour conditions are commented out,
                                // so the lowest matching EmployeeAttendanceID is chosen even if
                                // that row already has a ClockOut.
                                case ParserType.VERIFONE:
                                    q = @"UPDATE EA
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
                                // Each (Time, EmployeeID) pair closes one row: the lowest
                                // EmployeeAttendanceID among the employee's rows that are still
                                // open and clocked in before the event. RegisterID is not
                                // compared. DATEDIFF(hour) counts hour boundaries crossed, not
                                // elapsed hours. Example: an event at 18:00 with open rows in at
                                // 08:00 (ID 40) and 12:00 (ID 41) closes row 40. A row clocked in
                                // at 17:00 the day before gives 25 and is excluded.
                                default:
                                    q = @"UPDATE EA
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

                            // The same Write overload is used with the query chosen above. Its
                            // OUTPUT columns match those of the two MERGE passes.
                            result = this.Write<TimeClock>
                                         (
                                             action: FACTORY.Update<TimeClock>,
                                             sqlCommand: q,
                                             parameters: PARAMS.Prepare<TimeClock>(this.ProcessID, timeClocks_OUT_Manual),
                                             list: timeClocks_OUT_Manual
                                         );

                            if (result)
                            {
                                this.logger.Trace(string.Format("{0}: New time clocks (CLOCK_OUT) ({1}) have been written.", this.type, timeClocks_OUT_Manual.Count()), this.ParserType, this.ProcessID);
                            }
                            else
                            {
                                this.logger.Error(string.Format("{0}: New time clocks (CLOCK_OUT) have not been written.", this.type), this.ParserType, this.ProcessID, null);
                                return false;
                            }
                        }

                        // Reached only when every non-empty pass succeeded. The result is that of
                        // the last pass that ran, or false if all three groups were empty.
                        break;
                    }

                case IEnumerable<EmployeeEvent> employeeEvents:
                    {
                        // All employee-event logic lives in WriteEmployeeEvents, and its result is
                        // returned unchanged.
                        result = this.WriteEmployeeEvents(employeeEvents);
                        break;
                    }

                default:
                    // typeof(T) is the static type argument, not the runtime element type that the
                    // cases tested.
                    throw new NotSupportedException(string.Format("{0}: Unknown type: {1}.", this.type, typeof(T)));
            }

            return result;
        }

        /// <summary>
        /// Applies corrections in four MERGEs, always in this order: update clock-in, update
        /// clock-out, delete clock-in, delete clock-out. A failure in the first three is only
        /// logged and does not stop the later ones. The return value reflects only the last
        /// statement. The Where filters are deferred, so they are re-evaluated for each Prepare and
        /// Count.
        /// </summary>
        public bool UpdateEmployeeAttendances(IEnumerable<EmployeeEvent> employeeEvents)
        {
            // Time Clock UPDATE / UPDATE_CLOCK_IN
            var updateClockInClockInTempTableData = employeeEvents.Where(x => x.TimeClock != null && x.Type == EmployeeEventType.TIMECLOCKUPDATE);
            // Stored EmployeeEvents are joined to the batch on RegisterID and on MatchingKey equal
            // to the stored Description. The EmployeeID condition is commented out, so register
            // plus key alone identify the event. Only stored type IDs 1 or 7 that already have an
            // attendance ID qualify. Their attendance row gets ClockIn set to the batch Date and
            // IsCorrected set to 1.
            if (this.Write
                (
                    action: FACTORY.Update<EmployeeEvent>,
                    sqlCommand: @"MERGE INTO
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
",
                    parameters: PARAMS.Prepare<EmployeeEvent>(this.ProcessID, updateClockInClockInTempTableData),
                    list: updateClockInClockInTempTableData
                )
            )
            {
                logger.Trace(String.Format("{0}: Employee attendances (clock_in) ({1}) have been updated.", this.type, updateClockInClockInTempTableData.Count()), this.ParserType, this.ProcessID);
            }
            else
            {
                logger.Error(String.Format("{0}: Employee attendances (clock_in) have not been updated.", this.type), this.ParserType, this.ProcessID, null);
            }

            // Time Clock UPDATE / UPDATE_CLOCK_OUT
            if (this.Write
                (
                    action: FACTORY.Update<EmployeeEvent>,
                    sqlCommand: @"MERGE INTO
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
",
                    parameters: PARAMS.Prepare<EmployeeEvent>(this.ProcessID, updateClockInClockInTempTableData),
                    list: updateClockInClockInTempTableData
                )
            )
            {
                logger.Trace(String.Format("{0}: Employee attendances (clock_out) ({1}) have been updated.", this.type, updateClockInClockInTempTableData.Count()), this.ParserType, this.ProcessID);
            }
            else
            {
                logger.Error(String.Format("{0}: Employee attendances (clock_out) have not been updated.", this.type), this.ParserType, this.ProcessID, null);
            }

            // Time Clock DELETE / DELETE_CLOCK_IN
            var deleteClockIntempTableData = employeeEvents.Where(x => x.TimeClock != null && x.Type == EmployeeEventType.TIMECLOCKDELETE);
            // Deletion does not remove rows: ClockIn becomes NULL and IsCorrected 1 on attendance
            // rows linked to stored type 1 or 7 events. The default clock-out query skips rows
            // with a NULL ClockIn.
            if (this.Write
                (
                    action: FACTORY.Update<EmployeeEvent>,
                    sqlCommand: @"MERGE INTO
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
",
                    parameters: PARAMS.Prepare<EmployeeEvent>(this.ProcessID, deleteClockIntempTableData),
                    list: deleteClockIntempTableData
                )
            )
            {
                logger.Trace(String.Format("{0}: Employee attendances (clock in) ({1}) have been deleted (set to null).", this.type, deleteClockIntempTableData.Count()), this.ParserType, this.ProcessID);
            }
            else
            {
                logger.Error(String.Format("{0}: Employee attendances (clock in) have not been deleted.", this.type), this.ParserType, this.ProcessID, null);
            }

            // Time Clock DELETE / DELETE_CLOCK_OUT
            bool result = this.Write
                (
                    action: FACTORY.Update<EmployeeEvent>,
                    sqlCommand: @"MERGE INTO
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
",
                    parameters: PARAMS.Prepare<EmployeeEvent>(this.ProcessID, deleteClockIntempTableData),
                    list: deleteClockIntempTableData
                );
            if (result)
            {
                logger.Trace(String.Format("{0}: Employee attendances (clock out) ({1}) have been deleted (set to null).", this.type, deleteClockIntempTableData.Count()), this.ParserType, this.ProcessID);
                return result;
            }
            else
            {
                logger.Error(String.Format("{0}: Employee attendances (clock out) have not been deleted.", this.type), this.ParserType, this.ProcessID, null);
                return result;
            }
        }

        /// <summary>
        /// Stores events keyed on six columns: employee, business day, register, type, date and
        /// description. Resending an identical event therefore updates its EmployeeAttendanceID
        /// instead of adding a duplicate. No action or list is passed and the statement has no
        /// OUTPUT clause, so nothing is read back.
        /// </summary>
        public bool InsertEmployeeEvents(IEnumerable<EmployeeEvent> employeeEvents)
        {
            bool result = this.Write
                (
                sqlCommand: @"MERGE INTO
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
",
                parameters: PARAMS.Prepare<EmployeeEvent>(this.ProcessID, employeeEvents)
                );

            // Count() enumerates the caller's sequence again after Prepare has read it.
            if (result)
            {
                logger.Trace(String.Format("{0}: New employee events ({1}) have been written.", this.type, employeeEvents.Count()), this.ParserType, this.ProcessID);
                return result;
            }
            else
            {
                logger.Error(string.Format("{0}: New employee events have not been written.", this.type), this.ParserType, this.ProcessID, null);
                return result;
            }
        }

        /// <summary>
        /// Opens attendance rows from clock-in events, closes them from clock-out events, and then
        /// stores all events through InsertEmployeeEvents. Only events with a TimeClock take part
        /// in the attendance merges, but every event is stored. Failures of the two attendance
        /// merges are only logged.
        /// </summary>
        public bool WriteEmployeeEvents(IEnumerable<EmployeeEvent> employeeEvents)
        {
            // Employee Attendance CLOCK IN FROM EMPLOYEE EVENTS
            var clockInFromEmployeeEvents = employeeEvents.Where(x => x.TimeClock != null && (x.Type == EmployeeEventType.AUTOCLOCKIN || x.Type == EmployeeEventType.CLOCKIN));
            // AUTOCLOCKIN and CLOCKIN events match attendance rows by employee, business day,
            // register and MatchingKey against Description. An unmatched event inserts an open row
            // whose ClockIn is the event Date. OUTPUT pairs each attendance ID with the event's
            // Description as Key.
            if (this.Write
                (
                    action: FACTORY.Update<EmployeeEvent>,
                    sqlCommand: @"MERGE INTO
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
                    parameters: PARAMS.Prepare<EmployeeEvent>(this.ProcessID, clockInFromEmployeeEvents),
                    list: clockInFromEmployeeEvents
                )
            )
            {
                logger.Trace(string.Format("{0}: Employee attendances (clock out) ({1}) have been updated using employee events.", this.type, clockInFromEmployeeEvents.Count()), this.ParserType, this.ProcessID);
            }
            else
            {
                logger.Error(string.Format("{0}: Employee attendances (clock out) have not been updated.", this.type), this.ParserType, this.ProcessID, null);
            }

            var clockOutFromEmployeeEvents = employeeEvents.Where(x => x.TimeClock != null && (x.Type == EmployeeEventType.AUTOCLOCKOUT || x.Type == EmployeeEventType.CLOCKOUT));
            // There is no NOT MATCHED clause here, so a clock-out event with no attendance row for
            // its employee, day, register and key writes nothing to attendances. Matched rows get
            // ClockOut set to the event Date. DELETED.EmployeeAttendanceID holds the same ID as
            // the updated row.
            if (this.Write
                (
                    action: FACTORY.Update<EmployeeEvent>,
                    sqlCommand: @"MERGE INTO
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
",
                    parameters: PARAMS.Prepare<EmployeeEvent>(this.ProcessID, clockOutFromEmployeeEvents),
                    list: clockOutFromEmployeeEvents
                )
            )
            {
                logger.Trace(string.Format("{0}: Employee attendances (clock out) ({1}) have been updated using employee events.", this.type, clockOutFromEmployeeEvents.Count()), this.ParserType, this.ProcessID);
            }
            else
            {
                logger.Error(string.Format("{0}: Employee attendances (clock out) have not been updated.", this.type), this.ParserType, this.ProcessID, null);
            }

            // Events are stored after both attendance merges. Any EmployeeAttendanceID the merges'
            // actions set on the events is therefore included when they are written, and it
            // refreshes already stored events through the MATCHED branch.
            return this.InsertEmployeeEvents(employeeEvents);
        }
    }
}
