/*
 * Feeds Capri XML bodies through CapriPreParser via the shared Harness and checks what is sent and
 * each message's final status. The first test parses a plain tendered sale. The second covers the
 * accepted escaped form and three bodies rejected for different reasons.
 */
using System.Security;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Capri;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class CapriTests
    {
        private const string Sale =
            "<?xml version=\"1.0\"?><sale type=\"tendered\"><transaction-id>345</transaction-id><order-unique-id>U-345</order-unique-id>" +
            "<terminal-id>3</terminal-id><time>2024-03-05T10:15:00+00:00</time></sale>";

        [Fact]
        public void TenderedSaleIsSentAsTransaction()
        {
            using (var h = new Harness())
            {
                var message = Harness.Message(1, Sale);

                Harness.Run(new CapriPreParser(h.Repository, h.Configuration.ProcessID), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                // Number comes from transaction-id, and terminal-id 3 matches the harness register
                // with ID 100.
                Assert.Equal("345", sent.Number);
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(XParserType.CAPRI, sent.Parser);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void BodyMustCarryADeclarationDirectlyOrEscapedInsideAnOuterElement()
        {
            using (var h = new Harness())
            {
                // The number is changed to 346 so the one sent transaction can be traced to this
                // escaped body.
                var escaped = Harness.Message(1, "<relay>" + SecurityElement.Escape(Sale.Replace("345", "346")) + "</relay>");
                // A prefix before the declaration makes the body unsupported data.
                var relay = Harness.Message(2, "[FileRelay] " + Sale);
                // Escaped content without an XML declaration is reported as invalid XML.
                var noDeclaration = Harness.Message(3, "<relay>&lt;sale/&gt;</relay>");
                // A declared document with an unrecognised root gets the unknown message type
                // status.
                var unknownRoot = Harness.Message(4, "<?xml version=\"1.0\"?><receipt/>");

                Harness.Run(new CapriPreParser(h.Repository, h.Configuration.ProcessID), escaped, relay, noDeclaration, unknownRoot);

                Assert.Equal("346", h.Single(XRequestType.TRANSACTIONS).Number);
                Assert.Equal(MessageStatus.PARSED, escaped.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA, relay.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVALID_XML, noDeclaration.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE, unknownRoot.Status);
            }
        }
    }
}
