/*
 * A single SendChecks call with no arguments and no result, so whatever it sends comes from the
 * implementer's own state.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers
{
    interface IAlohaPreParserSender
    {
        void SendChecks();
    }
}
