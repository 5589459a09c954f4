/*
 * Inserts every row of the table-valued parameter @SensorEvents into Incident.SensorEvents,
 * stamping CreatedOn with the server's UTC clock and CreatedBy with @ProcessID. Rows go in as
 * given, with no check for rows already stored.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class ALERTS
        {
            #region INSERT

            /// <summary>
            /// Inserts sensor events
            /// </summary>
            internal const string INSERT_SENSOR_EVENTS = @"INSERT INTO [Incident].[SensorEvents]
           ([BusinessDayKey]
           ,[SensorID]
           ,[LocationID]
           ,[Date]
           ,[Value]
           ,[ValueDescription]
           ,[Description]
           ,[CreatedOn]
           ,[CreatedBy])
     SELECT [BusinessDayKey], [SensorID], [LocationID], [Date], [Value], [ValueDescription], [Description], GETUTCDATE(), @ProcessID
        FROM @SensorEvents";

            #endregion
        }
    }
}
