/*
 * Common base of the dump writers, giving each the Dumps folder name and the CreateDump method it
 * must override.
 */
using PrisaZa.EventBasedCommunication;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Objects.RepositoryDumps
{
    public abstract class RepoDump : IRepoDump ,IEventAggregatorItem
    {
        protected const string FILES_DIRECTORY = "Dumps";
        protected const char JOINING_CHAR = '_';
        public abstract void CreateDump(Repository repository, ParserType parserType, long processID);
    }
}
