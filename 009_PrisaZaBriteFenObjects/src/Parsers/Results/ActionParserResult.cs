/*
 * A parser result that adds nothing to its base and names only its parser type in ToString.
 */
namespace PrisaZa.BriteFen.Objects.Parsers.Results
{
    public class ActionParserResult : ParserResult
    {
        public ActionParserResult(ParserType parser) : base(parser) { }

        public override string ToString()
        {
            return $"[{GetType().Name}: Parser={Parser}]";
        }
    }
}
