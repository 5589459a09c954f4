namespace PrisaZa.BriteFen.Objects.Suspicious.Abstraction
{
    /// <summary>
    /// Marks the thresholds an ITransactionSuspicious rule is run with.
    /// </summary>
    public interface IParams
    {
    }
}
