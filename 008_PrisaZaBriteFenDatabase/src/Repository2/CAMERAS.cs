/*
 * Holds one camera lookup keyed by the IDs in the @Keys table parameter.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class CAMERAS
        {
            #region SELECT BY IDS

            /// <summary>
            /// Returns the camera number and the VideoHQ and VideoLQ values for each listed
            /// CameraID; IDs with no camera row are not returned.
            /// </summary>
            internal const string SELECT_BY_IDS = @"SELECT
                  [CameraID] as ID
                  ,[Number]
                  ,[VideoHQ]
                  ,[VideoLQ]
              FROM [EZ360Objects].[Camera].[Cameras] WITH(nolock) 
            WHERE
                [CameraID] IN
                (
                    SELECT [ID] FROM @Keys
                )";

            #endregion
        }
    }
}
