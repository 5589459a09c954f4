/*
 * Upserts register events into Register.Events in two ways and returns every affected row with its
 * EventID. Both statements run a real update on a match, so OUTPUT lists matched and new events
 * alike, with the final Date and VideoDateTime. If @RegisterEvents holds two rows with the same
 * key and no stored row exists yet, both are inserted. If a stored row exists, SQL Server raises
 * an error, because the same row would be updated twice.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        /// <summary>
        /// MERGE_SINGLE_OCCURRENCE_REGISTER_EVENTS keys on business day, location, register and
        /// event type, without Date, keeping one row per day for each type. For EventTypeID 1 the
        /// stored Date and VideoDateTime stay, so the first occurrence wins; for any other type the
        /// incoming values replace them, so the last occurrence wins. For example, type 1 at 08:00
        /// then 09:00 stays at 08:00, while type 3 at 08:00 then 09:00 ends at 09:00.
        /// MERGE_REGISTER_EVENTS adds Date to the key, so each distinct time gets its own row, and
        /// a repeat only refreshes ModifiedOn and ModifiedBy.
        /// </summary>
        internal static class REGISTER_EVENTS
        {
            #region MERGE SINGLE OCCURRENCE REGISTER EVENTS

            /// <summary>
            /// Inserts single occurrence register events.
            /// </summary>
            internal const string MERGE_SINGLE_OCCURRENCE_REGISTER_EVENTS = @"MERGE INTO
                    [Register].[Events] AS [E]
                USING 
                    @RegisterEvents AS [RE]
                ON
                    [E].[BusinessDayKey] = [RE].[BusinessDayKey]
                    AND [E].[LocationID] = [RE].[LocationID]
                    AND [E].[RegisterID] = [RE].[RegisterID]
                    AND [E].[EventTypeID] = [RE].[EventTypeID]
                WHEN MATCHED THEN
                    UPDATE
                        SET
                        [E].[Date] = 
                        CASE 
                            WHEN [RE].[EventTypeID] = 1 THEN [E].[Date]
                            ELSE [RE].[Date]
                        END
                        , [E].[VideoDateTime] = 
                        CASE 
                            WHEN [RE].[EventTypeID] = 1 THEN [E].[VideoDateTime]
                            ELSE [RE].[VideoDateTime]
                        END
                        , [ModifiedOn] = GETUTCDATE()
                        , [ModifiedBy] = @ProcessID
                WHEN NOT MATCHED THEN
                    INSERT 
                    ( 
                        [BusinessDayKey]
                        , [LocationID]
                        , [RegisterID]
                        , [EventTypeID]
                        , [Date]
                        , [VideoDateTime]
                        , [CreatedOn]
                        , [CreatedBy]
                    )
                    VALUES 
                    ( 
                        [RE].[BusinessDayKey]
                        , [RE].[LocationID]
                        , [RE].[RegisterID]
                        , [RE].[EventTypeID]
                        , [RE].[Date]
                        , [RE].[VideoDateTime]
                        , GETUTCDATE()
                        , @ProcessID
                    )
                    OUTPUT
                       [INSERTED].[EventID]
                       , [INSERTED].[BusinessDayKey]
                       , [INSERTED].[LocationID]
                       , [INSERTED].[RegisterID]
                       , [INSERTED].[EventTypeID]
                       , [INSERTED].[Date]
                       , [INSERTED].[VideoDateTime];";
            #endregion

            #region MERGE REGISTER EVENTS

            /// <summary>
            /// Inserts register events.
            /// </summary>
            internal const string MERGE_REGISTER_EVENTS = @"MERGE INTO
                    [Register].[Events] AS [E]
                USING 
                    @RegisterEvents AS [RE]
                ON
                    [E].[BusinessDayKey] = [RE].[BusinessDayKey]
                    AND [E].[LocationID] = [RE].[LocationID]
                    AND [E].[RegisterID] = [RE].[RegisterID]
                    AND [E].[EventTypeID] = [RE].[EventTypeID]
                    AND [E].[Date] = [RE].[Date]
                WHEN MATCHED THEN
                    UPDATE SET
                        [ModifiedOn] = GETUTCDATE()
                        , [ModifiedBy] = @ProcessID
                WHEN NOT MATCHED THEN
                    INSERT 
                    ( 
                        [BusinessDayKey]
                        , [LocationID]
                        , [RegisterID]
                        , [EventTypeID]
                        , [Date]
                        , [VideoDateTime]
                        , [CreatedOn]
                        , [CreatedBy]
                    )
                    VALUES 
                    ( 
                        [RE].[BusinessDayKey]
                        , [RE].[LocationID]
                        , [RE].[RegisterID]
                        , [RE].[EventTypeID]
                        , [RE].[Date]
                        , [RE].[VideoDateTime]
                        , GETUTCDATE()
                        , @ProcessID
                    )
                    OUTPUT
                       [INSERTED].[EventID]
                       , [INSERTED].[BusinessDayKey]
                       , [INSERTED].[LocationID]
                       , [INSERTED].[RegisterID]
                       , [INSERTED].[EventTypeID]
                       , [INSERTED].[Date]
                       , [INSERTED].[VideoDateTime];";

            #endregion
        }
    }
}
