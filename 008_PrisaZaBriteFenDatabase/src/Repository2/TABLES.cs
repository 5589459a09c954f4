/*
 * Upserts table-service tables per controller and reads the active ones back.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class TABLES
        {
            #region MERGE

            /// <summary>
            /// Tables match on ControllerID and Name. A match overwrites DisplayAs, Identification
            /// and Number and stamps ModifiedBy 1; Status is set to 'Y' only for new rows, so an
            /// existing table keeps whatever Status it has. OUTPUT returns TableID for matched and
            /// new tables, but SELECT_BY_CONTROLLERS_IDS returns only tables with Status 'Y'.
            /// </summary>
            internal const string MERGE_TABLES =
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
            INSERTED.[Name];";

            #endregion

                        #region SELECT BY CONTROLLERS IDS

            /// <summary>
            /// Selects tables for given controllers.
            /// </summary>
            internal const string SELECT_BY_CONTROLLERS_IDS = @"SELECT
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

            #endregion

        }
    }
}
