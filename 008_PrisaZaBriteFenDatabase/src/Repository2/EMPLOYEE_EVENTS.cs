/*
 * Records employee clock events and keeps Employee.EmployeeAttendances in step with them. MERGE
 * stores each event, keyed on employee, business day, register, type, date and description. SQL
 * equality never holds for NULL, so an event with a NULL Description is inserted again on every
 * run. The attendance statements pair @EmployeeEvents rows with attendances whose Description
 * equals the event's MatchingKey, and return the attendance ID with a description as Key.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        /// <summary>
        /// MERGE_ATTENDANCE_OUT only updates: it sets ClockOut to the event's Date, and an event
        /// with no matching attendance produces no output row. MERGE_ATTENDANCE_IN inserts a new
        /// attendance with ClockIn taken from Date when none matches; otherwise it only refreshes
        /// ModifiedOn and ModifiedBy. Because that matched branch is an update, OUTPUT INSERTED
        /// returns the existing ID too. The new row stores the event's Description, while matching
        /// uses MatchingKey, so a later event finds it only when its MatchingKey equals that
        /// Description. Two input rows that match one attendance make SQL Server raise an error.
        /// </summary>
        internal static class EMPLOYEE_EVENTS
        {
            #region MERGE

            /// <summary>
            /// Inserts employee events
            /// </summary>
            internal const string MERGE = @"MERGE INTO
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
            /// Updates attendances out.
            /// </summary>
            internal const string MERGE_ATTENDANCE_OUT = @"MERGE INTO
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
            /// Updates attendances In
            /// </summary>
            internal const string MERGE_ATTENDANCE_IN = @"MERGE INTO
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
            /// Corrects ClockIn for attendances linked to stored events of type 1 or 7. The source
            /// joins stored EmployeeEvents to the incoming rows on RegisterID and on MatchingKey
            /// equal to the stored Description, without comparing EmployeeID, and keeps only events
            /// that already carry an EmployeeAttendanceID. The linked attendance takes the incoming
            /// Date as ClockIn and gets IsCorrected 1. The output pairs its ID with the stored
            /// event's Description.
            /// </summary>
            internal const string UPDATE_ATTENDANCES_IN = @"MERGE INTO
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
            /// Uses the same pairing as UPDATE_ATTENDANCES_IN, but for stored events of type 2 or
            /// 8, and the incoming Date becomes ClockOut.
            /// </summary>
            internal const string UPDATE_ATTENDANCES_OUT = @"MERGE INTO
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
            /// Despite the name, no attendance row is removed. For stored events of type 1 or 7
            /// linked by RegisterID and MatchingKey, ClockIn is set to NULL and IsCorrected to 1,
            /// and the row stays.
            /// </summary>
            internal const string DELETE_ATTENDANCES_IN = @"MERGE INTO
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
            /// Counterpart of DELETE_ATTENDANCES_IN for types 2 and 8: ClockOut becomes NULL and
            /// IsCorrected 1, and the attendance row remains.
            /// </summary>
            internal const string DELETE_ATTENDANCES_OUT = @"MERGE INTO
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
    }
}
