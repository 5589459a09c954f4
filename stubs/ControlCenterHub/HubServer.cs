// STAND-IN: the control-center hub. A plain HttpListener on a loopback port that speaks enough of
// the classic ASP.NET SignalR protocol (negotiate, connect/reconnect/poll with server-sent events or
// long polling, start, send, abort, ping, and GET /signalr/hubs) for the service's hub client
// (001 ControlCenterServiceInterface). It records the "Auth" and "Alive" calls the services make
// and can push a MessageProtocol to them through "ReceiveAction" (subject "Receipt") or ask them
// for an alive through "Alive". It is not the real control center and keeps nothing on disk.
namespace PrisaZa.Stubs.ControlCenterHub
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using PrisaZa.EZ360ControlCenterService.DataModel.Authentication;
    using PrisaZa.EZ360ControlCenterService.DataModel.Communication;

    /// <summary>
    /// The hub stand-in; Start and Stop it in-process or through Program.
    /// </summary>
    public class HubServer
    {
        private static readonly TimeSpan KeepAlive = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan PollHold = TimeSpan.FromSeconds(110);

        private readonly int port;
        private readonly string hubName;
        private readonly TextWriter log;
        private readonly ConcurrentDictionary<string, Client> clients = new ConcurrentDictionary<string, Client>();
        private readonly List<Auth> auths = new List<Auth>();
        private readonly List<Alive> alives = new List<Alive>();
        private HttpListener listener;
        private volatile bool stopping;

        public HubServer(int port, string hubName = "Service", TextWriter log = null)
        {
            this.port = port;
            this.hubName = hubName;
            this.log = TextWriter.Synchronized(log ?? TextWriter.Null);
        }

        /// <summary>
        /// A Receipt body (TextOverlayMessageExtended as JSON) sent to each service right after its Auth; null sends none.
        /// </summary>
        public string ReceiptOnAuth { get; set; }

        public List<Auth> Auths { get { lock (auths) { return auths.ToList(); } } }

        public List<Alive> Alives { get { lock (alives) { return alives.ToList(); } } }

        /// <summary>
        /// Connections that have sent their Auth.
        /// </summary>
        public int AuthenticatedCount { get { return clients.Values.Count(c => c.Auth != null && !c.Aborted); } }

        public void Start()
        {
            stopping = false;
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Task.Run(() => AcceptLoop(listener));
            Log($"control-center hub stand-in listening on http://127.0.0.1:{port}/signalr (hub '{hubName}')");
        }

        public void Stop()
        {
            stopping = true;
            foreach (var client in clients.Values)
            {
                client.Wake();
            }

            try
            {
                listener?.Close();
            }
            catch (Exception)
            {
            }

            listener = null;
            clients.Clear();
            Log("stopped");
        }

        /// <summary>
        /// Sends a MessageProtocol with subject "Receipt" and the given JSON body to every
        /// connected service through "ReceiveAction". Returns how many got it.
        /// </summary>
        public int SendReceipt(string bodyJson)
        {
            var body = JToken.Parse(bodyJson);
            int sent = 0;
            foreach (var client in clients.Values.Where(c => !c.Aborted))
            {
                SendReceipt(client, body);
                sent++;
            }

            return sent;
        }

        /// <summary>
        /// Asks every connected service for an alive ("Alive" with no arguments).
        /// </summary>
        public int RequestAlive()
        {
            int sent = 0;
            foreach (var client in clients.Values.Where(c => !c.Aborted))
            {
                client.Enqueue(Invocation("Alive"));
                Log($"asked {client.Id} for an alive");
                sent++;
            }

            return sent;
        }

        #region Protocol

        private async Task AcceptLoop(HttpListener current)
        {
            while (!stopping && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync();
                }
                catch (Exception)
                {
                    break;
                }

                var _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            // Repeated slashes count as one, as in a real web server: a hub address with a
            // trailing slash gives ".../signalr/hubs" with "//" before it.
            var path = Regex.Replace(request.Url.AbsolutePath, "/{2,}", "/").TrimEnd('/').ToLowerInvariant();
            try
            {
                if (path == "/signalr/hubs")
                {
                    Reply(context, 200, "application/javascript; charset=UTF-8", HubsScript());
                    return;
                }

                if (!path.StartsWith("/signalr/"))
                {
                    Reply(context, 404, "text/plain", "Not found");
                    return;
                }

                var action = path.Substring("/signalr/".Length);
                var query = request.QueryString;
                var transport = query["transport"];
                var token = query["connectionToken"];

                if (action == "negotiate")
                {
                    Negotiate(context);
                    return;
                }

                if (action == "ping")
                {
                    Reply(context, 200, "application/json", "{\"Response\":\"pong\"}");
                    return;
                }

                if (string.IsNullOrEmpty(token))
                {
                    Reply(context, 400, "text/plain", "The connection token is missing.");
                    return;
                }

                // The token is the connection id itself, so a service that reconnects after a
                // restart of the stand-in is taken back under the same id.
                var client = clients.GetOrAdd(token, t => new Client(t));

                // Any non-empty token is accepted, and an unknown one gets a fresh, empty queue.
                // SignalR instead rejects a connection token it did not issue.
                switch (action)
                {
                    case "connect":
                    case "reconnect":
                    case "poll":
                        if (transport == "serverSentEvents")
                        {
                            ServerSentEvents(context, client, action == "connect");
                        }
                        else if (transport == "longPolling")
                        {
                            LongPolling(context, client, action == "connect");
                        }
                        else
                        {
                            // Only serverSentEvents and longPolling are served here, whereas
                            // SignalR also serves webSockets and foreverFrame.
                            Reply(context, 400, "text/plain", $"Transport '{transport}' is not served by the stand-in.");
                        }

                        break;
                    case "start":
                        Log($"{client.Id} started ({transport})");
                        Reply(context, 200, "application/json", "{\"Response\":\"started\"}");
                        break;
                    case "send":
                        Send(context, client);
                        break;
                    case "abort":
                        client.Aborted = true;
                        client.Wake();
                        clients.TryRemove(token, out _);
                        Log($"{client.Id} aborted (disconnected)");
                        Reply(context, 200, "text/plain", string.Empty);
                        break;
                    default:
                        Reply(context, 404, "text/plain", "Not found");
                        break;
                }
            }
            catch (Exception ex)
            {
                Log($"{request.HttpMethod} {request.Url.PathAndQuery}: {ex.Message}");
                try
                {
                    Reply(context, 500, "text/plain", ex.Message);
                }
                catch (Exception)
                {
                }
            }
        }

        private void Negotiate(HttpListenerContext context)
        {
            var hubs = JArray.Parse(context.Request.QueryString["connectionData"] ?? "[]");
            var unknown = hubs.Select(h => (string)h["Name"] ?? (string)h["name"]).FirstOrDefault(n => !string.Equals(n, hubName, StringComparison.OrdinalIgnoreCase));
            if (unknown != null)
            {
                Log($"negotiate refused: hub '{unknown}' is not '{hubName}'");
                Reply(context, 400, "text/plain", $"'{unknown}' Hub could not be resolved.");
                return;
            }

            // The token handed out is the connection id in plain text, where SignalR hands out a
            // protected token built from the id.
            var id = Guid.NewGuid().ToString();
            // TryWebSockets is fixed at false here, so clients never attempt that transport.
            // SignalR sets it to true when the server can take WebSockets.
            var response = new JObject
            {
                ["Url"] = "/signalr",
                ["ConnectionToken"] = id,
                ["ConnectionId"] = id,
                ["KeepAliveTimeout"] = KeepAlive.TotalSeconds * 2,
                ["DisconnectTimeout"] = 30.0,
                ["ConnectionTimeout"] = PollHold.TotalSeconds,
                ["TryWebSockets"] = false,
                ["ProtocolVersion"] = context.Request.QueryString["clientProtocol"] ?? "2.1",
                ["TransportConnectTimeout"] = 5.0,
                ["LongPollDelay"] = 0.0
            };
            Log($"negotiate -> connection {id}");
            Reply(context, 200, "application/json", response.ToString(Formatting.None));
        }

        private void ServerSentEvents(HttpListenerContext context, Client client, bool connect)
        {
            var response = context.Response;
            response.StatusCode = 200;
            response.ContentType = "text/event-stream";
            response.SendChunked = true;
            response.Headers["Cache-Control"] = "no-cache";
            var stream = response.OutputStream;
            int generation = client.NewStream();
            int cursor = connect ? client.Count : Cursor(context, client);

            try
            {
                Write(stream, "data: initialized\n\n");
                if (connect)
                {
                    Write(stream, "data: " + Frame(cursor, Enumerable.Empty<string>(), true) + "\n\n");
                    Log($"{client.Id} connected (serverSentEvents)");
                }
                else
                {
                    Log($"{client.Id} reconnected (serverSentEvents)");
                }

                while (true)
                {
                    var batch = client.WaitFrom(cursor, KeepAlive, generation, () => stopping);
                    if (batch == null)
                    {
                        break;
                    }

                    if (batch.Count == 0)
                    {
                        Write(stream, "data: {}\n\n");
                    }
                    else
                    {
                        cursor += batch.Count;
                        Write(stream, "data: " + Frame(cursor, batch, false) + "\n\n");
                    }
                }
            }
            catch (Exception)
            {
                // the service closed the stream
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void LongPolling(HttpListenerContext context, Client client, bool connect)
        {
            if (connect)
            {
                Log($"{client.Id} connected (longPolling)");
                Reply(context, 200, "application/json", Frame(client.Count, Enumerable.Empty<string>(), true));
                return;
            }

            int cursor = Cursor(context, client);
            var batch = client.WaitFrom(cursor, PollHold, client.Generation, () => stopping) ?? new List<string>();
            Reply(context, 200, "application/json", Frame(cursor + batch.Count, batch, false));
        }

        private void Send(HttpListenerContext context, Client client)
        {
            string form;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                form = reader.ReadToEnd();
            }

            var data = form.Split('&')
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0] == "data")
                .Select(pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')))
                .FirstOrDefault() ?? context.Request.QueryString["data"];

            var invocation = JObject.Parse(data);
            var id = (string)invocation["I"];
            var hub = (string)invocation["H"];
            var method = (string)invocation["M"];
            var args = invocation["A"] as JArray ?? new JArray();
            var result = new JObject { ["I"] = id };

            if (!string.Equals(hub, hubName, StringComparison.OrdinalIgnoreCase))
            {
                result["E"] = $"'{hub}' Hub could not be resolved.";
            }
            else if (string.Equals(method, "Auth", StringComparison.OrdinalIgnoreCase) && args.Count == 1)
            {
                var auth = args[0].ToObject<Auth>();
                client.Auth = auth;
                lock (auths)
                {
                    auths.Add(auth);
                }

                Log($"AUTH  {client.Id}: {args[0].ToString(Formatting.None)}");
                if (ReceiptOnAuth != null)
                {
                    SendReceipt(client, JToken.Parse(ReceiptOnAuth));
                }
            }
            else if (string.Equals(method, "Alive", StringComparison.OrdinalIgnoreCase) && args.Count == 1)
            {
                var alive = args[0].ToObject<Alive>();
                lock (alives)
                {
                    alives.Add(alive);
                }

                Log($"ALIVE {client.Id}: {args[0].ToString(Formatting.None)}");
            }
            else
            {
                result["E"] = $"'{method}' method could not be resolved on hub '{hub}' with {args.Count} argument(s).";
                Log($"{client.Id} called unknown method {hub}.{method}");
            }

            Reply(context, 200, "application/json", result.ToString(Formatting.None));
        }

        private void SendReceipt(Client client, JToken body)
        {
            var message = new MessageProtocol
            {
                RequestGUID = Guid.NewGuid(),
                RequestConnectionID = Guid.TryParse(client.Id, out var connectionId) ? connectionId : Guid.Empty,
                SystemID = client.Auth?.SystemID ?? 0,
                LocationID = client.Auth?.LocationID ?? 0,
                ControllerID = client.Auth?.ControllerID ?? 0,
                MessageSubject = "Receipt",
                MessageReciepient = MessageReceipient.Service,
                MessageType = MessageType.Regular,
                MessageBody = body
            };

            client.Enqueue(Invocation("ReceiveAction", JObject.FromObject(message)));
            Log($"RECEIPT -> {client.Id}: {body.ToString(Formatting.None)}");
        }

        private string Invocation(string method, params JToken[] args)
        {
            return new JObject { ["H"] = hubName, ["M"] = method, ["A"] = new JArray(args) }.ToString(Formatting.None);
        }

        private static string Frame(int cursor, IEnumerable<string> messages, bool initialize)
        {
            // The cursor C is just the count of messages queued for the connection, for example
            // "3" after three messages. SignalR sends an opaque string of stream positions
            // instead.
            var frame = "{\"C\":\"" + cursor + "\"" + (initialize ? ",\"S\":1" : string.Empty) + ",\"M\":[" + string.Join(",", messages) + "]}";
            return frame;
        }

        private static int Cursor(HttpListenerContext context, Client client)
        {
            return int.TryParse(context.Request.QueryString["messageId"], out var cursor) ? Math.Min(cursor, client.Count) : client.Count;
        }

        private string HubsScript()
        {
            var camel = char.ToLowerInvariant(hubName[0]) + hubName.Substring(1);
            return "/*! SignalR hub proxies served by the control-center hub stand-in */\n"
                + "(function ($, window, undefined) {\n"
                + "    \"use strict\";\n"
                + "    $.hubConnection.prototype.createHubProxies = function () {\n"
                + "        var proxies = {};\n"
                + $"        proxies['{camel}'] = this.createHubProxy('{hubName}');\n"
                + $"        proxies['{camel}'].client = {{ }};\n"
                + $"        proxies['{camel}'].server = {{\n"
                + $"            auth: function (auth) {{ return proxies['{camel}'].invoke.apply(proxies['{camel}'], $.merge([\"Auth\"], $.makeArray(arguments))); }},\n"
                + $"            alive: function (alive) {{ return proxies['{camel}'].invoke.apply(proxies['{camel}'], $.merge([\"Alive\"], $.makeArray(arguments))); }}\n"
                + "        };\n"
                + "        return proxies;\n"
                + "    };\n"
                + "    $.signalR.hub = $.hubConnection(\"/signalr\", { useDefaultPath: false });\n"
                + "    $.extend($.signalR, $.signalR.hub.createHubProxies());\n"
                + "}(window.jQuery, window));\n";
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.Headers["Cache-Control"] = "no-cache";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private void Log(string line)
        {
            log.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [ControlCenterHub] {line}");
            log.Flush();
        }

        #endregion

        /// <summary>
        /// One service connection: its Auth and the messages queued for it, numbered from 0.
        /// </summary>
        private class Client
        {
            private readonly object sync = new object();
            /// <summary>
            /// Every message queued for a connection stays in this list for the life of the
            /// connection, unlike SignalR, which keeps only a bounded buffer per connection.
            /// </summary>
            private readonly List<string> messages = new List<string>();

            public Client(string id)
            {
                Id = id;
            }

            public string Id { get; private set; }

            public Auth Auth { get; set; }

            public volatile bool Aborted;

            public int Generation { get; private set; }

            public int Count { get { lock (sync) { return messages.Count; } } }

            /// <summary>
            /// A new stream replaces the one the service held before.
            /// </summary>
            public int NewStream()
            {
                lock (sync)
                {
                    Generation++;
                    Monitor.PulseAll(sync);
                    return Generation;
                }
            }

            public void Enqueue(string message)
            {
                lock (sync)
                {
                    messages.Add(message);
                    Monitor.PulseAll(sync);
                }
            }

            public void Wake()
            {
                lock (sync)
                {
                    Monitor.PulseAll(sync);
                }
            }

            /// <summary>
            /// Waits up to the timeout for messages after the cursor. Returns them (empty on
            /// timeout), or null when the connection was aborted, replaced or the hub stops.
            /// </summary>
            public List<string> WaitFrom(int cursor, TimeSpan timeout, int generation, Func<bool> stopping)
            {
                var until = DateTime.UtcNow + timeout;
                lock (sync)
                {
                    while (true)
                    {
                        if (Aborted || stopping() || generation != Generation)
                        {
                            return null;
                        }

                        if (messages.Count > cursor)
                        {
                            return messages.Skip(cursor).ToList();
                        }

                        var left = until - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero)
                        {
                            return new List<string>();
                        }

                        Monitor.Wait(sync, left);
                    }
                }
            }
        }
    }
}
