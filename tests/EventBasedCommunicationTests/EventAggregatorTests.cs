/*
 * Checks that EventAggregator's Publish reaches only subscribers of the published type, and that
 * disposing the handle returned by Subscribe stops delivery.
 */
using System.Collections.Generic;
using PrisaZa.EventBasedCommunication;
using Xunit;

namespace PrisaZa.Tests
{
    public class EventAggregatorTests
    {
        private class Ping : IEventAggregatorItem { public int N; }
        private class Pong : IEventAggregatorItem { }

        [Fact]
        public void PublishReachesSubscribersOfThatTypeUntilDisposed()
        {
            var seen = new List<int>();
            var pongs = 0;
            var ping = EventAggregator.Instance.Subscribe<Ping>(p => seen.Add(p.N));
            var pong = EventAggregator.Instance.Subscribe<Pong>(p => pongs++);

            EventAggregator.Instance.Publish(new Ping { N = 1 });
            ping.Dispose();
            EventAggregator.Instance.Publish(new Ping { N = 2 });
            pong.Dispose();

            Assert.Equal(new[] { 1 }, seen);
            // The Pong handler stays subscribed through both publishes yet never runs, because
            // only Ping items are published.
            Assert.Equal(0, pongs);
        }
    }
}
