/*
 * Reads active non-manager employees by location or employee ID, and upserts employees by Number
 * and LocationID. Every read requires Status 'Y' and IsManager 0. SELECT and
 * SELECT_BY_LOCATIONS_IDS both take location IDs in @Keys; the latter renames EmployeeID to ID and
 * adds DisplayAs. SELECT_BY_IDS takes employee IDs instead.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        /// <summary>
        /// MERGE does not test IsManager, so an input row whose number and location match a manager
        /// updates that manager's row. On a match, Name is rewritten upper-cased and DisplayAs as
        /// received, so 'ann lee' becomes Name 'ANN LEE' and DisplayAs 'ann lee'. New rows also get
        /// LaborRate 0 and Status 'Y'. Because the match performs a real update, OUTPUT returns the
        /// EmployeeID for every input row.
        /// </summary>
        internal static class EMPLOYEES
        {
            #region SELECT

            /// <summary>
            /// Select employees.
            /// </summary>
            internal const string SELECT = @"SELECT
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

            #endregion

            #region SELECT_BY_LOCATIONS_IDS

            /// <summary>
            /// Select employees by locations IDs.
            /// </summary>
            internal const string SELECT_BY_LOCATIONS_IDS = @"SELECT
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
    );";

            /// <summary>
            /// Selects employees by employees IDs.
            /// </summary>
            internal const string SELECT_BY_IDS = @"SELECT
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
    );";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges (inserts or updates) employees.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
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
    }
}
