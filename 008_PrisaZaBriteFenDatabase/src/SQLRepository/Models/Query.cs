/*
 * Holds one SQL text in Value, tagged with the QueryType it serves.
 */
using PrisaZa.BriteFen.Database.SQLRepository.Enums;

namespace PrisaZa.BriteFen.Database.SQLRepository.Models
{
    internal class Query
    {
        public QueryType QueryType { get; set; }
        public string Value { get; set; }
    }
}
