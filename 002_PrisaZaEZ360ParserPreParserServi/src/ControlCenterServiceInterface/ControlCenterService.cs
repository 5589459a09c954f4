/*
 * Keeps this service linked to a control center hub and turns everything that happens on that link
 * into OnReport events for the host to log. Init starts a background thread whose Run creates the
 * hub client, attaches its events and calls Connect. Connect first probes the server's
 * /signalr/hubs address with an HTTP GET, and only then connects with the service name and
 * version, retrying every five seconds after a failure. Incoming actions with the subject
 * "Receipt" are deserialized and raised as OnReceiptReceived. Stop aborts the thread, then
 * disconnects and disposes the client.
 */
using PrisaZa.EZ360ControlCenterService.DataModel.Authentication;
using PrisaZa.EZ360ControlCenterService.Interface;
using PrisaZa.EZ360ControlCenterService.Interface.Events;
using PrisaZa.EZ360Parser.PreParser.Events;
using PrisaZa.BriteFen.Objects.Communication;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace PrisaZa.EZ360Parser.PreParserService.ControlCenterServiceInterface
{
    /// <summary>
    /// Carries one report line and its severity from ControlCenterService to OnReport subscribers;
    /// MainService maps the Level to a Log method.
    /// </summary>
    public class CCSEventArgs : EventArgs
    {
        public string Message;
        public Level InformationLevel;

        public CCSEventArgs(Level level, string message)
        {
            this.Message = message;
            this.InformationLevel = level;
        }
    }

    /// <summary>
    /// Connection parameters for ControlCenterService. The field initializers are only defaults on
    /// paper, because the only constructor overwrites all seven fields from its arguments.
    /// </summary>
    public class ControlCenterServiceSettings
    {
        private string hubName = "Service";

        public string HubName
        {
            get { return hubName; }
            set { hubName = value; }
        }

        private string serverUrl = "http://localhost:9000/";

        public string ServerUrl
        {
            get { return serverUrl; }
            set { serverUrl = value; }
        }
        /// <summary>
        /// Both reconnection values are passed unchanged to the client constructor in Run; this
        /// class does not use them itself.
        /// </summary>
        private int hubReconnectionTries = 3;
        public int HubReconnectionTries
        {
            get { return hubReconnectionTries; }
            set { hubReconnectionTries = value; }
        }
        private int hubReconnectionDelay = 12;
        public int HubReconnectionDelay
        {
            get { return hubReconnectionDelay; }
            set { hubReconnectionDelay = value; }
        }

        private string serviceName = "EZ360PreParser";
        public string ServiceName
        {
            get { return serviceName; }
            set { serviceName = value; }
        }

        private string serviceVersion = "0";
        public string ServiceVersion
        {
            get { return serviceVersion; }
            set { serviceVersion = value; }
        }

        private bool useWebSocket = true;
        public bool UseWebSocket
        {
            get { return useWebSocket; }
            set { useWebSocket = value; }
        }

        public ControlCenterServiceSettings(
            string serverUrl, 
            string hubName, 
            int hubReconnectionTries, 
            int hubReconnectionDelay, 
            string serviceName,
            string serviceVersion,
            bool useWebSocket)
        {
            this.serverUrl = serverUrl;
            this.hubName = hubName;
            this.hubReconnectionDelay = hubReconnectionDelay;
            this.hubReconnectionTries = hubReconnectionTries;
            this.ServiceName = serviceName;
            this.serviceVersion = serviceVersion;
            this.useWebSocket = useWebSocket;
        }
    }

    public class ControlCenterService
    {
        /// <summary>
        /// Created on the worker thread in Run and cleared in Stop, so it is null before Run
        /// reaches the constructor and after Stop.
        /// </summary>
        private PrisaZa.EZ360ControlCenterService.Interface.ControlCenterServiceInterface sci;
        public bool IsRunning = false;
        private Thread thCCS = null;
        private ControlCenterServiceSettings settings;

        public event EventHandler<CCSEventArgs> OnReport;
        public event EventHandler<ReceiptReceivedEventArgs> OnReceiptReceived;

        public ControlCenterService(ControlCenterServiceSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Returns at once, because creation and connection happen on the worker thread.
        /// IsBackground means this thread does not keep the process alive.
        /// </summary>
        public void Init()
        {
            this.thCCS = new Thread(this.Run);
            this.thCCS.IsBackground = true;
            this.IsRunning = true;
            this.thCCS.Start();
        }

        /// <summary>
        /// Ends Run with Thread.Abort if the thread is still set, then disconnects and disposes the
        /// client and nulls both references. A second call only reports, and a later Init starts
        /// from scratch.
        /// </summary>
        public void Stop()
        {
            this.Reporter(Level.INFORMATION, "Stopping...");

            if (this.thCCS != null)
            {
                this.thCCS.Abort();
                this.thCCS = null;
                this.Reporter(Level.INFORMATION, "Thread stopped");
            }

            if (this.sci != null)
            {
                this.sci.Disconnect();
                this.sci.Dispose();
                this.sci = null;
            }

            this.Reporter(Level.INFORMATION, "Stopped");
        }
               
        /// <summary>
        /// Entry point of the worker thread. The handlers are attached before Connect so the first
        /// state changes are reported. Any exception from construction or connection is reported at
        /// INFORMATION level and ends the thread.
        /// </summary>
        private void Run()
        {
            this.Reporter(Level.INFORMATION, "Creating...");

            try
            {
                this.sci = new PrisaZa.EZ360ControlCenterService.Interface.ControlCenterServiceInterface(
                    new List<string>() { settings.ServerUrl },
                    settings.HubName,
                    this.settings.HubReconnectionTries,
                    this.settings.HubReconnectionDelay,
                    this.settings.UseWebSocket);

                this.sci.OnStateChange += this.Sci_OnStateChange;
                this.sci.OnAliveSent += this.Sci_OnAliveSent;
                this.sci.OnAction += this.Sci_OnAction;
                this.sci.OnReceiveAction += this.Sci_OnReceiveAction;
                this.sci.OnError += this.Sci_OnError;

                if (this.sci != null)
                {
                    this.Connect();

                    this.Reporter(Level.INFORMATION, "Created");
                }
                else
                {
                    this.Reporter(Level.ERROR, "Can not connect. Missing process info");
                }
                
                this.Reporter(Level.INFORMATION, "Finished creating");
            }
            catch (Exception ex)
            {
                this.Reporter(Level.INFORMATION, ex.Message);
                
            }
        }

        #region Connect/Disconnect
        /// <summary>
        /// A failed probe or connect schedules another attempt after 5 seconds, so attempts repeat
        /// until one completes without throwing. A server that answers with a non-OK status that
        /// does not throw, or a client that is already connected, only produces a warning and no
        /// retry.
        /// </summary>
        public void Connect()
        {
            HttpWebResponse httpResp = null;
            try
            {
                Reporter(Level.INFORMATION, $"ControlCenterService verification {this.settings.ServerUrl}");
                // ServerUrl is joined as it stands with the path, so any trailing slash in the
                // setting stays in the probed address.
                HttpWebRequest httpReq = WebRequest.Create(this.settings.ServerUrl + "/signalr/hubs") as HttpWebRequest;
                httpReq.Method = "GET";
                httpResp = httpReq.GetResponse() as HttpWebResponse;
                if (!this.sci.IsConnected && httpResp.StatusCode == HttpStatusCode.OK)
                {
                    Reporter(Level.INFORMATION, $"ControlCenterService available {this.settings.ServerUrl}");
                    this.sci.Connect(new Auth(settings.ServiceName, settings.ServiceVersion, settings.ServerUrl));
                }
                else
                {
                    Reporter(Level.WARNING, $"ControlCenterService not available {this.settings.ServerUrl} {httpResp.StatusCode}:{httpResp.StatusDescription}");
                }
            }
            catch (Exception ex)
            {
                Reporter(Level.ERROR, $"Connect Error: '{this.settings.ServerUrl}/signalr/hubs' -> {ex.Message} {ex.InnerException} ");
                (ex as WebException)?.Response?.Close();
                // The retry runs as a separate task, so this call returns to its caller; each
                // failed retry schedules the next one in the same way.
                Task.Run(() =>
                {
                    Thread.Sleep(5000);
                    this.Connect();
                });  
            }
            finally 
            {
                // The probe response is closed on every path, whether or not the client connected.
                if (httpResp != null)
                {
                    httpResp.Close();
                }
            }
        }
        /// <summary>
        /// Reports failures instead of throwing. The Exception of the client's Disconnect result is
        /// read straight away, and an exception from the call itself, including one from a null
        /// client, ends up in the catch as an error report.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                var result = this.sci.Disconnect();

                if (result.Exception != null)
                {
                    this.Reporter(Level.ERROR, $"Disconnect Error: {result.Exception}");
                }
            }
            catch (Exception ex)
            {
                Reporter(Level.ERROR, $"Disconnect Error: {ex.Message}");
            }
        }

        #endregion

        #region ControlCenterServiceInterface Events
        private void Sci_OnError(Exception ex, PrisaZa.EZ360ControlCenterService.Interface.ControlCenterServiceInterface sender)
        {
            this.Reporter(Level.ERROR, $"Error: {ex.Message}");
        }

        /// <summary>
        /// Logs every action. Only a subject equal to "Receipt", in any letter case, goes further:
        /// the body's string form is read as JSON into a TextOverlayMessageExtended. If that yields
        /// an object, it is raised as OnReceiptReceived, which MainService passes on to the parser.
        /// </summary>
        private void Sci_OnReceiveAction(PrisaZa.EZ360ControlCenterService.DataModel.Communication.MessageProtocol parameters, PrisaZa.EZ360ControlCenterService.Interface.ControlCenterServiceInterface sender)
        {
            string sendToLog = $"Action: {parameters.MessageSubject} was sent to hub: {this.settings.HubName}, on: {this.settings.ServerUrl}";
            this.Reporter(Level.INFORMATION, sendToLog);

            if(string.Equals(parameters.MessageSubject, "Receipt", StringComparison.InvariantCultureIgnoreCase))
            {
                var receipt = Newtonsoft.Json.JsonConvert.DeserializeObject<TextOverlayMessageExtended>(parameters.MessageBody.ToString());
                if(receipt != null)
                {                    
                    this.OnReceiptReceived?.Invoke(this, new ReceiptReceivedEventArgs(receipt));
                }
            }
        }

        private void Sci_OnAction(PrisaZa.EZ360ControlCenterService.DataModel.Communication.MessageProtocol parameters, PrisaZa.EZ360ControlCenterService.Interface.ControlCenterServiceInterface sender)
        {
            string sendToLog = $"Action: {parameters.MessageSubject} was sent to hub: {this.settings.HubName}, on: {this.settings.ServerUrl}";
            this.Reporter(Level.INFORMATION, sendToLog);
        }

        /// <summary>
        /// Every report from this class passes through here with the "[ControlCenterService] "
        /// prefix; with no subscriber the report is dropped.
        /// </summary>
        private void Reporter(Level level,string information)
        {
            this.OnReport?.Invoke(this, new CCSEventArgs(level, "[ControlCenterService] " + information));
        }

        private void Sci_OnAliveSent(bool sendFromHub, DateTime aliveDateTime, PrisaZa.EZ360ControlCenterService.Interface.ControlCenterServiceInterface sender)
        {
            this.Reporter(Level.INFORMATION, $"Alive sent to hub (request from {(sendFromHub?"hub":"controller")})");
        }

        private void Sci_Reconnect()
        {
            try
            {
                if (this.sci != null && !this.sci.IsConnected)
                {
                    this.Reporter(Level.INFORMATION, "Reconnecting...");
                    this.Connect();
                }
            }
            catch (Exception ex)
            {
                this.Reporter(Level.ERROR, "Reconnect " + ex.Message);
            }
        }

        /// <summary>
        /// Only reports the new state; nothing in this handler reconnects.
        /// </summary>
        private void Sci_OnStateChange(PrisaZa.EZ360ControlCenterService.Interface.ControlCenterServiceInterface s, StateChangeEventArgs e)
        {
            switch (e.NewState)
            {
                case ConnectionStateArg.Connecting:
                    this.Reporter(Level.INFORMATION, "Connecting");
                    break;
                case ConnectionStateArg.Connected:
                    this.Reporter(Level.INFORMATION, "Connected");
                    break;
                case ConnectionStateArg.Reconnecting:
                    this.Reporter(Level.INFORMATION, "Reconnecting");
                    break;
                case ConnectionStateArg.Disconnected:
                    this.Reporter(Level.INFORMATION, "Disconnected");
                    break;
                default:
                    this.Reporter(Level.INFORMATION, "StateSchange: " + e.NewState.ToString());
                    break;
            }
        }
        #endregion

    }
}
