/*
 * Reads and upserts managers, which are rows of Employee.Employees with IsManager 1. SELECT
 * returns active managers for the location IDs in @Keys. MERGE matches on Number, LocationID and
 * IsManager 1, so a non-manager with the same number is not matched and a separate manager row is
 * inserted. New rows get Name upper-cased, DisplayAs as given, LaborRate 0 and Status 'Y'. The
 * ModifiedBy self-assignment only makes existing managers appear in OUTPUT.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class MANAGERS
        {
            #region SELECT

            /// <summary>
            /// Selects employees.
            /// </summary>
            internal const string SELECT = @"SELECT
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
    );";

            #endregion

            #region MERGE

            /// <summary>
            /// Merges (inserts or updates) employees.
            /// </summary>
            internal const string MERGE = @"MERGE INTO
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
    }
}
