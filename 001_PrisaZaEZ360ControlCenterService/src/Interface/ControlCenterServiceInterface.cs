namespace PrisaZa.EZ360ControlCenterService.Interface
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNet.SignalR.Client;
    using Microsoft.AspNet.SignalR.Client.Http;
    using Microsoft.AspNet.SignalR.Client.Transports;
    using PrisaZa.EZ360ControlCenterService.DataModel.Authentication;
    using PrisaZa.EZ360ControlCenterService.DataModel.Communication;
    using PrisaZa.EZ360ControlCenterService.Interface.Events;

    /// <summary>
    /// Client of the control-center hub (classic ASP.NET SignalR). It logs the service in with
    /// "Auth", reports "Alive" periodically and when the hub asks for it, and raises the messages
    /// the hub sends with "Action" and "ReceiveAction".
    /// </summary>
    public class ControlCenterServiceInterface : IDisposable
    {
        #region FIELDS

        /// <summary>
        /// Time between two alives sent on the service's own account.
        /// </summary>
        private static readonly TimeSpan AliveInterval = TimeSpan.FromSeconds(30);

        private readonly List<string> urls;
        private readonly string hubName;
        private readonly int tries;
        private readonly int delay;
        private readonly bool useWebSocket;
        private readonly object connectLock = new object();

        private HubConnection connection;
        private IHubProxy proxy;
        private Timer aliveTimer;
        private Auth auth;
        private bool established;
        private bool disconnecting;

        #endregion

        #region EVENTS

        public event StateChangeEventHandler OnStateChange;

        public event AliveSentEventHandler OnAliveSent;

        public event ActionEventHandler OnAction;

        public event ActionEventHandler OnReceiveAction;

        public event ErrorEventHandler OnError;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlCenterServiceInterface"/> class.
        /// </summary>
        /// <param name="urls">The hub server addresses, tried in this order.</param>
        /// <param name="hubName">The hub name.</param>
        /// <param name="tries">How many rounds over the addresses a connect makes.</param>
        /// <param name="delay">Seconds to wait between two rounds.</param>
        /// <param name="useWebSocket">Whether WebSockets may be used; else server-sent events or long polling.</param>
        public ControlCenterServiceInterface(List<string> urls, string hubName, int tries, int delay, bool useWebSocket)
        {
            this.urls = urls;
            this.hubName = hubName;
            this.tries = tries;
            this.delay = delay;
            this.useWebSocket = useWebSocket;
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets a value indicating whether the link to the hub is up.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                var current = connection;
                return current != null && current.State == ConnectionState.Connected;
            }
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Connects to the first address that answers, in up to <c>tries</c> rounds with <c>delay</c>
        /// seconds between them, and logs in with the given Auth. Throws the last error when no round
        /// succeeds.
        /// </summary>
        /// <param name="auth">The service's login data.</param>
        public void Connect(Auth auth)
        {
            lock (connectLock)
            {
                this.auth = auth;
                disconnecting = false;
                Exception lastError = null;

                for (int round = 0; round < Math.Max(1, tries); round++)
                {
                    if (round > 0)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(delay));
                    }

                    foreach (string url in urls)
                    {
                        if (disconnecting)
                        {
                            return;
                        }

                        try
                        {
                            Open(url);
                            return;
                        }
                        catch (Exception ex)
                        {
                            lastError = (ex as AggregateException)?.Flatten().InnerException ?? ex;
                            RaiseError(lastError);
                        }
                    }
                }

                throw new InvalidOperationException($"Control center hub not reached after {Math.Max(1, tries)} tries", lastError);
            }
        }

        /// <summary>
        /// Closes the link; the returned task carries the error, if any.
        /// </summary>
        public Task Disconnect()
        {
            disconnecting = true;
            var task = Task.Run(() => Close());

            try
            {
                task.Wait();
            }
            catch (AggregateException)
            {
            }

            return task;
        }

        /// <summary>
        /// Closes the link and frees the connection.
        /// </summary>
        public void Dispose()
        {
            disconnecting = true;
            Close();
        }

        #endregion

        #region PRIVATE METHODS

        private void Open(string url)
        {
            Close();

            var hub = new HubConnection(url);
            var hubProxy = hub.CreateHubProxy(hubName);

            hubProxy.On<MessageProtocol>("Action", message => OnAction?.Invoke(message, this));
            hubProxy.On<MessageProtocol>("ReceiveAction", message => OnReceiveAction?.Invoke(message, this));
            // Answered off the receive thread: waiting there for the invocation result would block
            // the messages that carry it.
            hubProxy.On("Alive", () => Task.Run(() => SendAlive(true)));

            hub.StateChanged += change => OnStateChange?.Invoke(this, new StateChangeEventArgs(ToStateArg(change.NewState)));
            hub.Error += RaiseError;
            hub.Closed += () => Hub_Closed(hub);

            connection = hub;
            proxy = hubProxy;

            if (useWebSocket)
            {
                hub.Start().Wait();
            }
            else
            {
                // The transports share the HTTP client that AutoTransport negotiates with.
                var http = new DefaultHttpClient();
                hub.Start(new AutoTransport(http, new List<IClientTransport> { new ServerSentEventsTransport(http), new LongPollingTransport(http) })).Wait();
            }

            hubProxy.Invoke("Auth", auth).Wait();
            established = true;
            aliveTimer = new Timer(_ => SendAlive(false), null, AliveInterval, AliveInterval);
        }

        private void Close()
        {
            var hub = connection;
            established = false;
            aliveTimer?.Dispose();
            aliveTimer = null;

            if (hub != null)
            {
                connection = null;
                proxy = null;
                hub.Stop();
                hub.Dispose();
            }
        }

        /// <summary>
        /// A link that was up and closed without Disconnect (the SignalR client gave up its own
        /// reconnects) is connected again with the same Auth.
        /// </summary>
        private void Hub_Closed(HubConnection hub)
        {
            if (hub != connection || !established || disconnecting)
            {
                return;
            }

            established = false;
            Task.Run(() =>
            {
                try
                {
                    Connect(auth);
                }
                catch (Exception ex)
                {
                    RaiseError(ex);
                }
            });
        }

        private void SendAlive(bool sendFromHub)
        {
            var hubProxy = proxy;
            var current = auth;

            if (hubProxy == null || current == null || !IsConnected)
            {
                return;
            }

            var alive = new Alive
            {
                SystemID = current.SystemID,
                LocationID = current.LocationID,
                ControllerID = current.ControllerID,
                ServiceName = current.ServiceName,
                ServiceVersion = current.ServiceVersion,
                ServiceSuffix = current.ServiceSuffix
            };

            try
            {
                hubProxy.Invoke("Alive", alive).Wait();
                OnAliveSent?.Invoke(sendFromHub, DateTime.Now, this);
            }
            catch (Exception ex)
            {
                RaiseError((ex as AggregateException)?.Flatten().InnerException ?? ex);
            }
        }

        private void RaiseError(Exception ex)
        {
            OnError?.Invoke(ex, this);
        }

        private static ConnectionStateArg ToStateArg(ConnectionState state)
        {
            switch (state)
            {
                case ConnectionState.Connecting:
                    return ConnectionStateArg.Connecting;
                case ConnectionState.Connected:
                    return ConnectionStateArg.Connected;
                case ConnectionState.Reconnecting:
                    return ConnectionStateArg.Reconnecting;
                default:
                    return ConnectionStateArg.Disconnected;
            }
        }

        #endregion
    }
}
