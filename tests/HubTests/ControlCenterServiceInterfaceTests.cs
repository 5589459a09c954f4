/*
 * Exercises ControlCenterServiceInterface against an in-process HubServer stub on loopback ports.
 * The first test lists an unused port before the hub's, so Connect must fail on it and move on. It
 * must then log in, receive a receipt pushed by the hub and answer an alive request. The second
 * test gives only unused ports and checks the retry count, the timing and the final exception.
 * Client events may be raised off the test thread, hence the locks, Interlocked counters and timed
 * waits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PrisaZa.EZ360ControlCenterService.DataModel.Authentication;
using PrisaZa.EZ360ControlCenterService.DataModel.Communication;
using PrisaZa.EZ360ControlCenterService.Interface;
using PrisaZa.EZ360ControlCenterService.Interface.Events;
using PrisaZa.Stubs.ControlCenterHub;
using Xunit;

namespace PrisaZa.HubTests
{
    public class ControlCenterServiceInterfaceTests
    {
        private static int FreePort()
        {
            // Binding to port 0 makes the OS choose a free port, and the listener is stopped right
            // away so the number can be handed on.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void Connect_falls_back_to_the_next_url_logs_in_and_raises_the_hubs_receipt_and_alive_request()
        {
            int dead = FreePort();
            int port = FreePort();
            var hub = new HubServer(port);
            hub.Start();
            try
            {
                var states = new List<ConnectionStateArg>();
                var received = new BlockingCollection<MessageProtocol>();
                var aliveFromHub = new ManualResetEventSlim();
                var urls = new List<string> { $"http://127.0.0.1:{dead}/", $"http://127.0.0.1:{port}/" };

                using (var client = new ControlCenterServiceInterface(urls, "Service", 1, 0, false))
                {
                    // Handlers may run on another thread, so the state list is guarded by a lock
                    // here and again when it is read.
                    client.OnStateChange += (s, e) => { lock (states) { states.Add(e.NewState); } };
                    client.OnReceiveAction += (m, s) => received.Add(m);
                    client.OnAliveSent += (fromHub, time, s) => { if (fromHub) { aliveFromHub.Set(); } };

                    client.Connect(new Auth("EZ360PreParser", "1.0", urls[1]));

                    Assert.True(client.IsConnected);
                    // Exactly one login reaches the hub, so the dead URL never counted as one.
                    Assert.Equal("EZ360PreParser", hub.Auths.Single().ServiceName);

                    hub.SendReceipt("{\"Receipt\":\"TOTAL 4.50\",\"CameraNumber\":3}");
                    // Delivery is asynchronous, so the test waits up to ten seconds for the
                    // receipt instead of reading it directly.
                    Assert.True(received.TryTake(out var message, 10000));
                    Assert.Equal("Receipt", message.MessageSubject);
                    Assert.Contains("TOTAL 4.50", message.MessageBody.ToString());

                    hub.RequestAlive();
                    Assert.True(aliveFromHub.Wait(10000));
                    Assert.Equal("EZ360PreParser", hub.Alives.Single().ServiceName);

                    Assert.Null(client.Disconnect().Exception);
                    Assert.False(client.IsConnected);
                }

                lock (states)
                {
                    // The expected sequence is Connecting then Disconnected for the dead URL,
                    // Connecting then Connected for the hub, and Disconnected after Disconnect.
                    Assert.Equal(
                        new[] { ConnectionStateArg.Connecting, ConnectionStateArg.Disconnected, ConnectionStateArg.Connecting, ConnectionStateArg.Connected, ConnectionStateArg.Disconnected },
                        states.ToArray());
                }
            }
            finally
            {
                hub.Stop();
            }
        }

        [Fact]
        public void Connect_without_a_hub_tries_every_url_the_configured_times_with_the_delay_then_throws()
        {
            var urls = new List<string> { $"http://127.0.0.1:{FreePort()}/", $"http://127.0.0.1:{FreePort()}/" };
            int attempts = 0;
            int errors = 0;

            using (var client = new ControlCenterServiceInterface(urls, "Service", 2, 1, false))
            {
                client.OnStateChange += (s, e) => { if (e.NewState == ConnectionStateArg.Connecting) { Interlocked.Increment(ref attempts); } };
                client.OnError += (ex, s) => Interlocked.Increment(ref errors);
                var watch = Stopwatch.StartNew();

                Assert.Throws<InvalidOperationException>(() => client.Connect(new Auth("EZ360PreParser", "1.0", urls[0])));

                // With two URLs and these constructor arguments, the test expects four Connecting
                // transitions and four errors, taking at least one second in all.
                Assert.Equal(4, attempts);
                Assert.Equal(4, errors);
                Assert.InRange(watch.Elapsed.TotalSeconds, 1, 20);
                Assert.False(client.IsConnected);
            }
        }
    }
}
