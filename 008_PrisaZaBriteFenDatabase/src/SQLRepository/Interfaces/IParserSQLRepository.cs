/*
 * Repository-level lookups that add a ParserType key to each call. A caller can ask for one
 * parser's query or verify list without holding that parser object.
 */
using PrisaZa.BriteFen.Database.SQLRepository.Enums;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Collections.Generic;

namespace PrisaZa.BriteFen.Database.SQLRepository.Interfaces
{
    internal interface IParserSQLRepository
    {
        #region METHODS
        string GetQuery( ParserType parserType, MessageType messageType, QueryType queryType );

        List<string> GetVerify( ParserType parserType, QueryType queryType );
        #endregion
    }
}
