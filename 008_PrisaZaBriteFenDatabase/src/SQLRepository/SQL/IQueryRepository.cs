/*
 * Holds SQL text keyed by query kind, so each kind maps to at most one string.
 */
using PrisaZa.BriteFen.Database.SQLRepository.Enums;
using System.Collections.Generic;

namespace PrisaZa.BriteFen.Database.SQLRepository.SQL
{
    internal interface IQueryRepository
    {
        IDictionary<QueryType, string> Queries { get; }
    }
}
