// STAND-IN: the web services that receive the pre-parser's parsed data (the back end is another
// system and does not run here). An HTTP listener on a loopback port accepts POSTs on the six
// addresses of configuration.json: any path whose last segment is Transactions, Actions,
// CashOperations, TimeClocks, Reports or Data (e.g. /Transactions or /PS1/EZ360DataInterface/Api/Data), reads each body (gzip or deflate when Content-Encoding says so) as an XRequest in JSON,
// appends every XMessage to a text file a person can read, and answers an XResponse that lists the
// IDs of the messages it received. Usable in-process (tests) or from Program.Main.
namespace PrisaZa.Stubs.WebServices
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json;
    using PrisaZa.EZ360DataInterface.Objects;

    /// <summary>One request the stand-in accepted.</summary>
    public class ReceivedRequest
    {
        public string Path { get; set; }
        public string ContentEncoding { get; set; }
        public XRequest Request { get; set; }
    }

    public sealed class WebServiceStandIn : IDisposable
    {
        /// <summary>Last path segment of each of the six addresses the pre-parser posts to.</summary>
        public static readonly string[] Services =
        {
            "Transactions", "Actions", "CashOperations", "TimeClocks", "Reports", "Data"
        };

        private readonly object _fileLock = new object();
        private readonly List<ReceivedRequest> _received = new List<ReceivedRequest>();
        private HttpListener _listener;
        private Thread _thread;

        public int Port { get; private set; }

        /// <summary>File every received XMessage is appended to.</summary>
        public string OutputPath { get; private set; }

        public string BaseAddress => $"http://127.0.0.1:{Port}";

        /// <summary>Text lines about each request; Program writes them to the console.</summary>
        public Action<string> Log { get; set; } = _ => { };

        /// <summary>Requests accepted so far, oldest first.</summary>
        public IList<ReceivedRequest> Received
        {
            get { lock (_received) return _received.ToList(); }
        }

        public void Start(int port, string outputPath)
        {
            Port = port;
            OutputPath = Path.GetFullPath(outputPath);
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "WebServiceStandIn" };
            _thread.Start();
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener != null)
            {
                listener.Stop();
                listener.Close();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Listen()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Log($"error: {e.Message}");
                    try
                    {
                        Answer(context.Response, 500, e.Message, "text/plain");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.TrimEnd('/');
            if (!Services.Contains(path.Substring(path.LastIndexOf('/') + 1), StringComparer.OrdinalIgnoreCase))
            {
                Answer(context.Response, 404, $"No web service at {path}", "text/plain");
                return;
            }
            if (context.Request.HttpMethod != "POST")
            {
                Answer(context.Response, 405, "POST only", "text/plain");
                return;
            }

            var encoding = context.Request.Headers["Content-Encoding"];
            string json;
            using (var body = Decompress(context.Request.InputStream, encoding))
            using (var reader = new StreamReader(body, Encoding.UTF8))
            {
                json = reader.ReadToEnd();
            }

            XRequest request;
            try
            {
                request = JsonConvert.DeserializeObject<XRequest>(json);
            }
            catch (JsonException e)
            {
                Answer(context.Response, 400, $"Body is not an XRequest: {e.Message}", "text/plain");
                return;
            }
            if (request == null)
            {
                Answer(context.Response, 400, "Empty body", "text/plain");
                return;
            }

            var messages = request.Messages ?? new List<XMessage>();
            Append(path, encoding, request, messages);
            lock (_received)
            {
                _received.Add(new ReceivedRequest { Path = path, ContentEncoding = encoding, Request = request });
            }
            Log($"{path}: request {request.ID}, {request.Type}, {request.Parser}, {messages.Count} message(s){(string.IsNullOrEmpty(encoding) ? "" : ", " + encoding)}");

            var response = new XResponse
            {
                ID = request.ID,
                Type = request.Type,
                Parser = request.Parser,
                Operation = request.Operation,
                Messages = messages.Select(m => m.ID).ToArray()
            };
            Answer(context.Response, 200, JsonConvert.SerializeObject(response), "application/json");
        }

        private static Stream Decompress(Stream input, string encoding)
        {
            if (string.Equals(encoding, "gzip", StringComparison.OrdinalIgnoreCase))
            {
                return new GZipStream(input, CompressionMode.Decompress);
            }
            if (string.Equals(encoding, "deflate", StringComparison.OrdinalIgnoreCase))
            {
                return new DeflateStream(input, CompressionMode.Decompress);
            }
            return input;
        }

        private void Append(string path, string encoding, XRequest request, ICollection<XMessage> messages)
        {
            var text = new StringBuilder();
            text.AppendLine($"=== {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff} UTC  POST {path}{(string.IsNullOrEmpty(encoding) ? "" : " (" + encoding + ")")}");
            text.AppendLine($"    request ID={request.ID} Type={request.Type} Parser={request.Parser} Operation={request.Operation} Messages={messages.Count}");
            foreach (var m in messages)
            {
                text.AppendLine($"--- message ID={m.ID} Type={m.Type} Parser={m.Parser} LocationID={m.LocationID} ControllerID={m.ControllerID} DeviceID={m.DeviceID} Number={m.Number} RawDataIDs=[{string.Join(",", m.RawDataIDs ?? new long[0])}]");
                text.AppendLine(m.Body);
            }
            lock (_fileLock)
            {
                File.AppendAllText(OutputPath, text.ToString(), new UTF8Encoding(false));
            }
        }

        private static void Answer(HttpListenerResponse response, int status, string body, string contentType)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
