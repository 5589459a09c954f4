/*
 * Ties one handler to the aggregator that stored it, so that Dispose removes it from that
 * aggregator's list.
 */
namespace PrisaZa.EventBasedCommunication
{
    using System;

    public class Subscription<T> : IDisposable where T : IEventAggregatorItem
    {
        private readonly EventAggregator EventAggregator;

        public Action<T> Action { get; private set; }

        public Subscription(Action<T> action, EventAggregator eventAggregator)
        {
            this.Action = action;
            this.EventAggregator = eventAggregator;
        }

        ~Subscription()
        {            
            if (!this.isDisposed)
            {
                this.Dispose();
            }
        }

        private bool isDisposed;

        public void Dispose()
        {
            this.EventAggregator.UnSubscribe<T>(this);

            // Dispose does not check this flag, so a second call repeats the removal, which then
            // finds nothing.
            this.isDisposed = true;
        }
    }
}
