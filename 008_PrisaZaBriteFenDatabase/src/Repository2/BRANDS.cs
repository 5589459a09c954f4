/*
 * Holds one query that lists every brand as ID and Name in BrandID order; the NOLOCK hint lets it
 * read uncommitted rows.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class BRANDS
        {
            #region SELECT

            /// <summary>
            /// Selects brands
            /// </summary>
            internal const string SELECT = @"SELECT
    [BrandID] AS [ID]
    , [Name]
FROM
    [Brand].[Brands] WITH(nolock)
ORDER BY
    [BrandID] ASC;";

            #endregion
        }
    }
}
