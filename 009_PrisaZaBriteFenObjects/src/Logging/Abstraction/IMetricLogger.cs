/*
 * Contract for a sink that receives one parsing-metrics argument object per call.
 */
namespace PrisaZa.BriteFen.Objects.Logging.Abstraction
{
    public interface IMetricLogger
    {
        void ParsingMetrics(IParsingMetricArgs parsingMetricArgs);
    }
}
