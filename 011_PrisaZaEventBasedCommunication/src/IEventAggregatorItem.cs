namespace PrisaZa.EventBasedCommunication
{
    /// <summary>
    /// Marker for the messages that EventAggregator publishes to its subscribers.
    /// </summary>
    public interface IEventAggregatorItem
    {
    }
}
