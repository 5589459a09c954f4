using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.Senders;
using PrisaZa.Stubs.WebServices;
using Xunit;

namespace PrisaZa.EngineTests
{
    public class SenderTests : IDisposable
    {
        /// <summary>
        /// IDs reported by UpdateMessageStatus, in the order the events arrive; the second test
        /// relies on that order being 1, 2, 3.
        /// </summary>
        private readonly List<long> _markedAsSent = new List<long>();
        private readonly List<WebServiceStandIn> _webServices = new List<WebServiceStandIn>();

        public SenderTests()
        {
            // EventModule is a shared instance and xUnit builds a new class instance per test, so
            // subscribing here and unsubscribing in Dispose keeps each handler to one test.
            EventModule.GetInstance().UpdateMessageStatus += OnUpdateMessageStatus;
        }

        public void Dispose()
        {
            EventModule.GetInstance().UpdateMessageStatus -= OnUpdateMessageStatus;
            _webServices.ForEach(w => w.Stop());
        }

        private void OnUpdateMessageStatus(object sender, SenderUpdateMessageStatusEventArgs e)
        {
            _markedAsSent.AddRange(e.RawDataIDs);
        }

        private WebServiceStandIn StartWebServices(int port)
        {
            var webServices = new WebServiceStandIn();
            webServices.Start(port, Path.GetTempFileName());
            _webServices.Add(webServices);
            return webServices;
        }

        private static Sender NewSender(int port, bool compress)
        {
            // All six addresses share one base, and the tests tell requests apart by the path
            // suffix, such as /Transactions.
            var address = $"http://127.0.0.1:{port}/";
            return new Sender(10, 25, 250, compress)
            {
                TransactionsWebserviceAddress = address + "Transactions",
                ActionsWebserviceAddress = address + "Actions",
                CashOperationsWebserviceAddress = address + "CashOperations",
                TimeClocksWebserviceAddress = address + "TimeClocks",
                ReportsWebserviceAddress = address + "Reports",
                DataWebserviceAddress = address + "Data"
            };
        }

        private static XMessage Message(XRequestType type, long rawDataID)
        {
            // ID and RawDataIDs carry the same value, so the IDs in a request can be compared with
            // the IDs reported as sent.
            return new XMessage { ID = rawDataID, Type = type, Parser = XParserType.APPLEBEES, Body = $"<POSOutput id=\"{rawDataID}\"/>", RawDataIDs = new[] { rawDataID } };
        }

        [Fact]
        public void PrepareAndSend_PostsEveryTypeToItsAddressInRequestsOfAtMostMaxRowsToSend()
        {
            var webServices = StartWebServices(Engine.FreePort());
            var sender = NewSender(webServices.Port, false);
            for (long id = 1; id <= 60; id++)
            {
                sender.AddMessage(Message(XRequestType.TRANSACTIONS, id));
            }
            sender.AddMessage(Message(XRequestType.CASH_OPERATIONS, 61));

            sender.PrepareAndSend();

            var received = webServices.Received;
            // Sixty transactions arrive as requests of 25, 25 and 10 messages, in that order. The
            // single cash operation goes in its own request to its own address.
            Assert.Equal(new[] { 25, 25, 10 }, received.Where(r => r.Path == "/Transactions").Select(r => r.Request.Messages.Count));
            Assert.All(received.Where(r => r.Path == "/Transactions"), r => Assert.Equal(XRequestType.TRANSACTIONS, r.Request.Type));
            var cash = Assert.Single(received, r => r.Path == "/CashOperations");
            Assert.Equal(XRequestType.CASH_OPERATIONS, cash.Request.Type);
            // Sorting makes the check independent of the order in which requests are confirmed,
            // and all 61 IDs must be reported exactly once.
            Assert.Equal(Enumerable.Range(1, 61).Select(i => (long)i), _markedAsSent.OrderBy(i => i));
            Assert.True(sender.IsEmpty);
        }

        [Fact]
        public void PrepareAndSend_KeepsMessagesWhileTheWebServiceIsDown_AndSendsThemInOrderOnTheNextRound()
        {
            // Nothing listens on this port yet, so the first round cannot deliver.
            var port = Engine.FreePort();
            var sender = NewSender(port, false);
            sender.AddMessage(Message(XRequestType.DATA, 1));
            sender.AddMessage(Message(XRequestType.DATA, 2));

            sender.PrepareAndSend();

            Assert.True(sender.IsWaitingForWebservice);
            // Both messages stay queued and no status event fires while the service is
            // unreachable.
            Assert.Equal(2, sender.AllQueuesLenght);
            Assert.Empty(_markedAsSent);

            var webServices = StartWebServices(port);
            sender.AddMessage(Message(XRequestType.DATA, 3));
            sender.PrepareAndSend();

            Assert.False(sender.IsWaitingForWebservice);
            Assert.True(sender.IsEmpty);
            var request = Assert.Single(webServices.Received).Request;
            // The held messages and the new one go out together as one request, oldest first.
            Assert.Equal(new long[] { 1, 2, 3 }, request.Messages.Select(m => m.ID));
            Assert.Equal(new long[] { 1, 2, 3 }, _markedAsSent);
        }

        [Theory]
        [InlineData(true, "gzip")]
        [InlineData(false, null)]
        public void PrepareAndSend_GzipsTheBodyOnlyWhenCompressWebRequestIsSet(bool compress, string expectedEncoding)
        {
            var webServices = StartWebServices(Engine.FreePort());
            var sender = NewSender(webServices.Port, compress);
            sender.AddMessage(Message(XRequestType.TIME_CLOCKS, 7));

            sender.PrepareAndSend();

            var received = Assert.Single(webServices.Received);
            Assert.Equal(expectedEncoding, received.ContentEncoding);
            Assert.Equal("<POSOutput id=\"7\"/>", Assert.Single(received.Request.Messages).Body);
            Assert.Equal(new long[] { 7 }, _markedAsSent);
        }
    }
}
