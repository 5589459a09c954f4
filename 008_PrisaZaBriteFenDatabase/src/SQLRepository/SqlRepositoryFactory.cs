using PrisaZa.BriteFen.Database.SQLRepository.ParserSQL;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Database.SQLRepository
{
    /// <summary>
    /// Hands out the statement set of one register system from the shared ParserSQLRepository.
    /// The sets are read-only once built, so one repository serves every caller.
    /// </summary>
    internal static class SqlRepositoryFactory
    {
        private static readonly ParserSQLRepository repository = new ParserSQLRepository();

        public static ISqlRepository CreateSqlRepository(ParserType parserType)
        {
            return repository.GetParserSQL(parserType);
        }
    }
}
