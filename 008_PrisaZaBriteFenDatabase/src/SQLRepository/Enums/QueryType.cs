/*
 * Kinds of SQL query that repositories look up.
 */
namespace PrisaZa.BriteFen.Database.SQLRepository.Enums
{
    internal enum QueryType
    {
        /// <summary>
        /// Starts at 1, so default value 0 matches no member.
        /// </summary>
        SELECT = 1,
        UPDATE,
        VERIFY,
    }
}
