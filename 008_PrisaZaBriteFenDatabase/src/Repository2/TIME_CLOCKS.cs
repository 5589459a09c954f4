/*
 * Writes clock-in and clock-out times into Employee.EmployeeAttendances from @Timeclocks rows.
 * MERGE records clock-ins, matched on employee, business day, register, ClockIn and Description. A
 * match only refreshes ModifiedOn and ModifiedBy, and OUTPUT returns the attendance ID for both
 * new and existing rows. The UPDATE variants close attendances by writing the row's Time into
 * ClockOut.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        /// <summary>
        /// For each input Time and employee, UPDATE picks the lowest-ID attendance of that
        /// employee, on any register, that has a ClockIn, no ClockOut, and a ClockIn before Time by
        /// fewer than 24 counted hour boundaries. DATEDIFF counts boundaries, not elapsed time:
        /// ClockIn 08:59 and Time 08:01 the next day give 24, so that shift is not closed even
        /// though only 23 hours 2 minutes passed. If two input times pick the same attendance, the
        /// join has several source rows, and SQL Server uses one of them with no defined choice.
        /// </summary>
        internal static class TIME_CLOCKS
        {
            #region MERGE

            /// <summary>
            /// Inserts clock in events
            /// </summary>
            internal const string MERGE = @"MERGE INTO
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
;";

            /// <summary>
            /// Upserts complete shifts. Matching uses employee, register and ClockIn only, so
            /// business day and Description play no part. A match sets ClockOut from the input; a
            /// new row is inserted with both times and with IsManualIn and IsManualOut 0.
            /// </summary>
            internal const string MERGE_FILLED = @"MERGE INTO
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

            /// <summary>
            /// Updates time clocks.
            /// </summary>
            internal const string UPDATE = @"UPDATE EA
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
            /// Works like UPDATE, but the open attendance must also carry the input's Description,
            /// and the grouping includes Description, so one employee can close several differently
            /// described shifts at the same Time.
            /// </summary>
            internal const string UPDATE_ALSO_INCLUDING_DESCRIPTION = @"UPDATE EA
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

            /// <summary>
            /// Closes by employee and Description alone. The attendance only needs a ClockIn, so
            /// one that already has a ClockOut, or that starts after Time, can be chosen and have
            /// its ClockOut overwritten; the lowest matching ID wins.
            /// </summary>
            internal const string UPDATE_BY_DESCRIPTION = @"UPDATE EA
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
    }
}
