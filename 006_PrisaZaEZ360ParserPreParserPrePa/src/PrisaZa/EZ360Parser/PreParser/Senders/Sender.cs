/*
 * Keeps one list of pending XMessages per request type, filled by AddMessage from any thread and
 * emptied by rounds of PrepareAndSend. Each round takes batches from the front of each queue, in
 * RequestTypes order, and posts each batch with Send outside the lock, so adding messages is not
 * blocked while a request is in flight. A successful batch raises OnSentMessages with its raw data
 * IDs. A failed batch is put back, sets IsWaitingForWebservice, ends the round and makes the next
 * round sleep first. After a round with at least one success, sent counts and remaining queue
 * lengths go out through OnStatisticsInformation.
 */
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace PrisaZa.EZ360Parser.PreParser.Senders
{
    /// <summary>
    /// Queues the XMessages of the parsers and posts them to the web service of their request type,
    /// as an XRequest in JSON (gzip-compressed when configured). Accepted messages are reported
    /// through EventModule.OnSentMessages; a failed request goes back to the front of its queue and
    /// is tried again on the next round.
    /// </summary>
    internal class Sender : IDisposable
    {
        private const string ModuleName = "SENDER";

        /// <summary>
        /// Order in which the queues are sent in every round.
        /// </summary>
        private static readonly XRequestType[] RequestTypes =
        {
            XRequestType.TRANSACTIONS,
            XRequestType.ACTIONS,
            XRequestType.CASH_OPERATIONS,
            XRequestType.TIME_CLOCKS,
            XRequestType.REPORTS,
            XRequestType.DATA
        };

        private readonly ILogging _logger;
        /// <summary>
        /// Guards every read and write of _queues. The lists are not thread-safe, and AddMessage
        /// can run while a round is sending.
        /// </summary>
        private readonly object _queuesLock = new object();
        private readonly Dictionary<XRequestType, List<XMessage>> _queues;
        private readonly int _senderTimerInterval;
        private readonly int _maxSenderQueues;
        private readonly bool _compressWebRequest;
        /// <summary>
        /// Read and incremented only with Interlocked.Increment, so the first request gets ID 1 and
        /// IDs stay unique within this sender.
        /// </summary>
        private long _lastRequestID;
        /// <summary>
        /// Volatile because it is written by the sending round and read through
        /// IsWaitingForWebservice from other threads.
        /// </summary>
        private volatile bool _isWaitingForWebservice;

        /// <param name="senderTimerInterval">Milliseconds to wait before a round that follows a failed request.</param>
        /// <param name="maxRowsToSend">Most messages in one request.</param>
        /// <param name="maxSenderQueues">Most requests per request type in one round.</param>
        /// <param name="compressWebRequest">Gzip the request body.</param>
        public Sender(int senderTimerInterval, int maxRowsToSend, int maxSenderQueues, bool compressWebRequest)
        {
            _logger = new ModuleLogger(ModuleName);
            _senderTimerInterval = senderTimerInterval;
            _maxSenderQueues = maxSenderQueues;
            _compressWebRequest = compressWebRequest;
            MaxRowsToSend = maxRowsToSend;

            // Only the types in RequestTypes get a queue. AddMessage relies on this to refuse any
            // other type.
            _queues = RequestTypes.ToDictionary(t => t, t => new List<XMessage>());
        }

        public string TransactionsWebserviceAddress { get; set; }
        public string ActionsWebserviceAddress { get; set; }
        public string CashOperationsWebserviceAddress { get; set; }
        public string TimeClocksWebserviceAddress { get; set; }
        public string ReportsWebserviceAddress { get; set; }
        public string DataWebserviceAddress { get; set; }

        public int MaxRowsToSend { get; }

        /// <summary>
        /// True after a request failed, until a request succeeds.
        /// </summary>
        public bool IsWaitingForWebservice
        {
            get { return _isWaitingForWebservice; }
        }

        public bool IsEmpty
        {
            get { return AllQueuesLenght == 0; }
        }

        public int AllQueuesLenght
        {
            get
            {
                lock (_queuesLock)
                {
                    // Counted under the lock, so the total is consistent even while a batch is
                    // being removed or put back.
                    return _queues.Values.Sum(q => q.Count);
                }
            }
        }

        public void AddMessage(XMessage message)
        {
            lock (_queuesLock)
            {
                List<XMessage> queue;
                // A message whose type has no queue is logged and dropped, not kept for later.
                if (_queues.TryGetValue(message.Type, out queue))
                {
                    queue.Add(message);
                }
                else
                {
                    _logger.Error($"Message of request type {message.Type} has no web service and is not queued: {message}");
                }
            }
        }

        /// <summary>
        /// One round: for every request type, posts the queued messages in requests of at most
        /// MaxRowsToSend messages of one parser. The round ends at the first failed request.
        /// </summary>
        public void PrepareAndSend()
        {
            if (_isWaitingForWebservice)
            {
                _logger.Information($"Web service was not available. Waiting {_senderTimerInterval} ms before sending again.");
                // Delays the whole round once after a failure. The round then goes ahead whether
                // or not the service is back.
                Thread.Sleep(_senderTimerInterval);
            }

            var sent = RequestTypes.ToDictionary(t => t, t => 0);
            int sentRequests = 0;
            bool failed = false;

            foreach (var requestType in RequestTypes)
            {
                // Caps the requests per type and round at _maxSenderQueues. The loop also stops
                // once any request has failed.
                for (int i = 0; i < _maxSenderQueues && !failed; i++)
                {
                    List<XMessage> batch;
                    lock (_queuesLock)
                    {
                        var queue = _queues[requestType];
                        if (queue.Count == 0)
                        {
                            // Leaves only the for loop; the lock is released and the next request
                            // type is tried.
                            break;
                        }

                        // One request carries the messages of one parser.
                        var parser = queue[0].Parser;
                        // Picks up to MaxRowsToSend messages of the first message's parser,
                        // skipping other parsers' messages. For example, with queue A1,B1,A2,A3
                        // and MaxRowsToSend 2, the batch is A1,A2 and B1,A3 stay. The batch is
                        // never empty because queue[0] always matches.
                        batch = queue.Where(m => m.Parser == parser).Take(MaxRowsToSend).ToList();
                        batch.ForEach(m => queue.Remove(m));
                    }

                    // Called outside the lock so AddMessage can keep queuing during the HTTP call.
                    if (Send(requestType, batch))
                    {
                        _isWaitingForWebservice = false;
                        sent[requestType] += batch.Count;
                        sentRequests++;

                        // Messages without RawDataIDs are skipped rather than failing the
                        // flattening.
                        var rawDataIDs = batch.Where(m => m.RawDataIDs != null).SelectMany(m => m.RawDataIDs).ToArray();
                        // A failure while marking messages as sent is only logged. The batch is
                        // already off the queue and is not resent.
                        try
                        {
                            EventModule.GetInstance().OnSentMessages(rawDataIDs);
                        }
                        catch (Exception e)
                        {
                            _logger.Error("Sent messages could not be marked as sent.", e);
                        }
                    }
                    else
                    {
                        _isWaitingForWebservice = true;
                        failed = true;
                        lock (_queuesLock)
                        {
                            // Puts the batch back at the front in its original order, so it is the
                            // first request tried next round. Messages of other parsers that were
                            // between them now follow the whole batch.
                            _queues[requestType].InsertRange(0, batch);
                        }
                    }
                }

                if (failed)
                {
                    // Later request types are not tried in this round, so an unreachable service
                    // costs one failed request per round.
                    break;
                }
            }

            if (sentRequests > 0)
            {
                int queueTransactions, queueActions, queueCashOperations, queueTimeClocks, queueData;
                lock (_queuesLock)
                {
                    queueTransactions = _queues[XRequestType.TRANSACTIONS].Count;
                    queueActions = _queues[XRequestType.ACTIONS].Count;
                    queueCashOperations = _queues[XRequestType.CASH_OPERATIONS].Count;
                    queueTimeClocks = _queues[XRequestType.TIME_CLOCKS].Count;
                    // REPORTS and DATA are reported together as one queue count, and no sent count
                    // is passed for them.
                    queueData = _queues[XRequestType.REPORTS].Count + _queues[XRequestType.DATA].Count;
                }

                EventModule.GetInstance().OnStatisticsInformation(
                    sent[XRequestType.ACTIONS], sent[XRequestType.CASH_OPERATIONS], sent[XRequestType.TIME_CLOCKS], sent[XRequestType.TRANSACTIONS],
                    sentRequests, queueActions, queueCashOperations, queueTimeClocks,
                    queueTransactions, queueData);
            }
        }

        private string GetWebserviceAddress(XRequestType requestType)
        {
            switch (requestType)
            {
                case XRequestType.TRANSACTIONS:
                    return TransactionsWebserviceAddress;
                case XRequestType.ACTIONS:
                    return ActionsWebserviceAddress;
                case XRequestType.CASH_OPERATIONS:
                    return CashOperationsWebserviceAddress;
                case XRequestType.TIME_CLOCKS:
                    return TimeClocksWebserviceAddress;
                case XRequestType.REPORTS:
                    return ReportsWebserviceAddress;
                // DATA and any other type use the data address. An unset address makes
                // WebRequest.Create throw, which Send catches and treats as a failed request.
                default:
                    return DataWebserviceAddress;
            }
        }

        /// <summary>
        /// Posts one XRequest and reads the XResponse. False when the request or the response fails.
        /// </summary>
        private bool Send(XRequestType requestType, List<XMessage> messages)
        {
            var request = new XRequest
            {
                ID = Interlocked.Increment(ref _lastRequestID),
                Type = requestType,
                Parser = messages[0].Parser
            };
            messages.ForEach(m => request.Messages.Add(m));

            var address = GetWebserviceAddress(requestType);

            try
            {
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));

                var webRequest = (HttpWebRequest)WebRequest.Create(address);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json; charset=utf-8";
                webRequest.Accept = "application/json";
                // Lets the service answer with a gzip or deflate body; it is decompressed before
                // being read.
                webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                if (_compressWebRequest)
                {
                    body = Compress(body);
                    webRequest.Headers[HttpRequestHeader.ContentEncoding] = "gzip";
                }

                // Set after compression so the length matches the bytes actually written.
                webRequest.ContentLength = body.Length;
                using (var requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }

                XResponse response;
                using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                using (var reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
                {
                    // An empty or "null" body deserializes to null, which counts as a failure
                    // below. The response content is not checked further.
                    response = JsonConvert.DeserializeObject<XResponse>(reader.ReadToEnd());
                }

                if (response == null)
                {
                    _logger.Warning($"Web service {address} gave no response to {request}.");
                    return false;
                }

                _logger.Information($"Sent {request} to {address}, response {response}.");
                return true;
            }
            catch (Exception e)
            {
                _logger.Warning($"Sending {request} to {address} failed: {e.Message}");
                (e as WebException)?.Response?.Close();
                return false;
            }
        }

        private static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // The gzip stream must be disposed before ToArray so its final block and footer
                // are written. ToArray still works after the MemoryStream has been closed.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        public void Dispose()
        {
            // Queued messages are discarded here, not sent.
            lock (_queuesLock)
            {
                foreach (var queue in _queues.Values)
                {
                    queue.Clear();
                }
            }
        }
    }
}
