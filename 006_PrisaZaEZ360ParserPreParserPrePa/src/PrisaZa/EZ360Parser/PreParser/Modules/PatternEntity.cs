/*
 * Holds one recognition pattern with the parser type and message body type it selects.
 */
using PrisaZa.BriteFen.Objects.Parsers;

using System;

namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    class PatternEntity
    {
        public String Pattern { get; set; }
        public ParserType ParserType { get; set; }
        public MessageBodyType DataType { get; set; }
    }
}
