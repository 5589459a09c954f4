namespace PrisaZa.BriteFen.Objects.Logging.Abstraction
{
    /// <summary>
    /// Marks the record an IMetricLogger receives for one parsing run.
    /// </summary>
    public interface IParsingMetricArgs
    {
    }
}
