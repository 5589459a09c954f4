/*
 * A parser result that adds one get-only Reports list, created empty in the constructor, next to
 * the collections the base class sets up.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using PrisaZa.BriteFen.Objects.Reports;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Parsers.Results
{
    public class ReportParserResult : ParserResult
    {
        public ICollection<Report> Reports { get; }

        public ReportParserResult(ParserType parser)
            : base(parser)
        {
            Reports = new List<Report>();
        }
    }
}
