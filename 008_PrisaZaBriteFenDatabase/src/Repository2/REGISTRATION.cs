/*
 * Registers a running service instance and tracks its activity in SystemService tables.
 * GET_SERVICE_ID has to run first: it upserts the service by Name and Version and sets the output
 * parameter @ServiceID. REGISTER then upserts the pair of @ProcessID and @ServiceID, marks it
 * active and sets @RegisteredServiceID. UNREGISTER marks the pair inactive, and UPDATE_LAST_ACTIVE
 * stamps LastActive with the current UTC time.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        /// <summary>
        /// Both upserts capture the ID through OUTPUT INTO a table variable and then assign it with
        /// a subquery. The CASE takes INSERTED for a new row and DELETED for an updated one; these
        /// hold the same ID, since the key column is not updated. A matched service only refreshes
        /// ModifiedBy and ModifiedOn, while a matched registration also takes the new SourceIP and
        /// TimeInterval and sets IsActive back to 1. UNREGISTER and UPDATE_LAST_ACTIVE affect no
        /// row when the pair was never registered.
        /// </summary>
        internal static class REGISTRATION
        {
            #region GET SERVICE ID

            /// <summary>
            /// Gets service ID.
            /// </summary>
            internal const string GET_SERVICE_ID = @"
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

            #endregion

            #region REGISTER

            /// <summary>
            /// Registers service.
            /// </summary>
            internal const string REGISTER = @"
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

            #endregion

            #region UNREGISTER

            /// <summary>
            /// Unregisters service.
            /// </summary>
            internal const string UNREGISTER = @"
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

            #endregion

            #region UPDATE_LAST_ACTIVE

            /// <summary>
            /// Updates LastActive.
            /// </summary>
            internal const string UPDATE_LAST_ACTIVE = @"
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
    }
}
