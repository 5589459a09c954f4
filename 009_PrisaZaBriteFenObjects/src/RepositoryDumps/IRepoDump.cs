/*
 * Event-aggregator item that dumps a Repository, tagged with parser type and process ID.
 */
using PrisaZa.EventBasedCommunication;
using PrisaZa.BriteFen.Objects.Parsers;

namespace PrisaZa.BriteFen.Objects.RepositoryDumps
{
    public interface IRepoDump : IEventAggregatorItem
    {
        void CreateDump(Repository repository, ParserType parserType, long processID);
    }
}
