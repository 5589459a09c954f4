/*
 * Lists register models as ID and Name, in no fixed order, since the query has no ORDER BY.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class REGISTER_MODELS
        {
            #region SELECT

            /// <summary>
            /// Selects register models.
            /// </summary>
            internal const string SELECT = @"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Register].[Models] with(nolock);";

            #endregion
        }
    }
}
