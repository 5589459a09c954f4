/*
 * Contract for one parser's SQL text. It exposes that parser's ParserType, a query looked up by
 * message type and query type, a list of strings for a query type, and a SetQueries step.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Collections.Generic;
using PrisaZa.BriteFen.Database.SQLRepository.Enums;

namespace PrisaZa.BriteFen.Database.SQLRepository.Interfaces
{
    internal interface IParserSQL : ISqlRepository
    {
        #region ATTRIBUTES
        ParserType ParserType { get; set; }
        #endregion

        #region METHODS
        string GetQuery( MessageType messageType, QueryType queryType );

        List<string> GetVerify( QueryType queryType );

        void SetQueries();
        #endregion
    }
}
