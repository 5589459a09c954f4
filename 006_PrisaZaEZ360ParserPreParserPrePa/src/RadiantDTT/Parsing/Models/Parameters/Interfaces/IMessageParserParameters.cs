/*
 * Groups what a Radiant message parser is given: a Location, a PreParserConfiguration and a
 * CancellationTokenSource. All three are settable after construction.
 */
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Locations;
using System.Threading;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models.Parameters.Interfaces
{
    internal interface IMessageParserParameters
    {
        Location Location { get; set; }
        CancellationTokenSource CancellationTokenSource { get; set; }
        PreParserConfiguration Configuration { get; set; }
    }
}
