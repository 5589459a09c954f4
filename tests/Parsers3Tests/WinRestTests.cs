/*
 * Feeds the pre-parser JSON events and checks how they are grouped. Each SaleTransaction is sent
 * together with the earlier events that share its process value. A CashDrawerOpen becomes a
 * transaction only when justified is false. Event builds one JSON object per message, with extra
 * appended as further fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest;
using Xunit;

namespace PrisaZa.Parsers3Tests
{
    [Collection("ParserEvents")]
    public class WinRestTests
    {
        /// <summary>
        /// document_number is A/ followed by 400 plus the ID, so message 3 carries A/403, and the
        /// test expects 403 as the sent Number.
        /// </summary>
        private static Message Event(long id, string name, long process, string extra = "") =>
            Harness.Message(id, $"{{\"event_name\":\"{name}\",\"process\":{process},\"document_number\":\"A/{400 + id}\"{extra}}}");

        [Fact]
        public void SaleIsSentWithTheEarlierEventsOfItsProcessOnly()
        {
            using (var h = new Harness())
            {
                var messages = new List<Message> { Event(1, "ProductAdd", 123), Event(2, "ProductAdd", 124), Event(3, "SaleTransaction", 123), Event(4, "SaleTransaction", 124) };
                new WinRestPreParser(h.Repository, h.Configuration.ProcessID).Parse(messages);

                Assert.Equal(2, h.Sent.Count);
                Assert.All(h.Sent, s => Assert.Equal(XRequestType.TRANSACTIONS, s.Type));
                Assert.Equal("403", h.Sent[0].Number);
                // The sale's own ID comes first, then the earlier event of process 123; message 2,
                // of process 124, is left to the other sale.
                Assert.Equal(new long[] { 3, 1 }, h.Sent[0].RawDataIDs);
                Assert.Equal(new long[] { 4, 2 }, h.Sent[1].RawDataIDs);
                // Each Event element holds one raw JSON event, and the first one here belongs to
                // process 123.
                Assert.Contains("\"process\":123", XElement.Parse(h.Sent[0].Body).Element("Events").Element("Event").Value);
                Assert.All(messages, m => Assert.Equal(MessageStatus.PARSED, m.Status));
            }
        }

        [Fact]
        public void OnlyAnUnjustifiedDrawerOpeningIsATransaction()
        {
            using (var h = new Harness())
            {
                var justified = Event(1, "CashDrawerOpen", 5, ",\"justified\":true");
                var unjustified = Event(2, "CashDrawerOpen", 6, ",\"justified\":false");
                new WinRestPreParser(h.Repository, h.Configuration.ProcessID).Parse(new List<Message> { justified, unjustified });

                Assert.Equal(new long[] { 2 }, Assert.Single(h.Sent).RawDataIDs);
                // The justified opening is not sent and is marked as an unknown message type.
                Assert.Equal(MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE, justified.Status);
                Assert.Equal(MessageStatus.PARSED, unjustified.Status);
            }
        }
    }
}
