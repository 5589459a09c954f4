/*
 * Looks up SQL text: one query by message type and query kind, or all queries of one kind.
 */
using PrisaZa.BriteFen.Database.SQLRepository.Enums;
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.BriteFen.Database.SQLRepository
{
    internal interface ISqlRepository
    {
        string GetQuery(MessageType messageType, QueryType queryType);
        IList<string> GetQueries(QueryType queryType);
    }
}
