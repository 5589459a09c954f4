/*
 * Lists controller models as ID and Name, read with NOLOCK and in no fixed order.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class CONTROLLER_MODELS
        {
            #region SELECT

            /// <summary>
            /// Selects controller models.
            /// </summary>
            internal const string SELECT = @"
SELECT
    [ModelID] AS [ID]
    , [Name]
FROM
    [Controller].[Models] with(nolock);";

            #endregion
        }
    }
}
