/*
 * Runs the pre-parser on Batch XML and checks the request type, number and device that it yields.
 * The second test calls Parse twice on one instance, so whatever is held after the first call must
 * survive until the second.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS;
using Xunit;

namespace PrisaZa.Parsers3Tests
{
    [Collection("ParserEvents")]
    public class SoftPOSTests
    {
        [Fact]
        public void OrderBecomesTransactionOnItsRegister()
        {
            using (var h = new Harness())
            {
                // Register Number 1 must match the Harness register, whose ID 11 becomes DeviceID.
                var message = Harness.Message(1, "<Batch><Order Number=\"77\"><Register Number=\"1\"/></Order></Batch>");
                new SoftPOSPreParser(h.Repository, h.Configuration.ProcessID).Parse(new List<Message> { message });

                var sent = Assert.Single(h.Sent);
                Assert.Equal(XRequestType.TRANSACTIONS, sent.Type);
                Assert.Equal(XParserType.SOFTPOS, sent.Parser);
                Assert.Equal("77", sent.Number);
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void FragmentIsHeldAndParsedOnceTheNextMessageCompletesIt()
        {
            using (var h = new Harness())
            {
                var parser = new SoftPOSPreParser(h.Repository, h.Configuration.ProcessID);
                // The Batch is left unclosed, so nothing is sent yet.
                parser.Parse(new List<Message> { Harness.Message(1, "<Batch><TimeClock>") });
                Assert.Empty(h.Sent);

                parser.Parse(new List<Message> { Harness.Message(2, "<Register Number=\"1\"/></TimeClock></Batch>") });

                var sent = Assert.Single(h.Sent);
                Assert.Equal(XRequestType.TIME_CLOCKS, sent.Type);
                // Only message 1 is listed, although message 2 supplied the rest of the XML.
                Assert.Equal(new long[] { 1 }, sent.RawDataIDs);
            }
        }
    }
}
