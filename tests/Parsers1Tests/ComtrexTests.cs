/*
 * Runs Comtrex XML bodies through ComtrexPreParser via the shared Harness. It checks that each
 * child element of the root becomes a send of the matching request type, and that malformed or
 * unrecognised input is marked instead of sent.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Comtrex;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class ComtrexTests
    {
        [Fact]
        public void EachChildIsSentByItsElementName()
        {
            using (var h = new Harness())
            {
                // Transaction, TimeClock and CashOperation map to three request types, and the
                // nested Register number 3 resolves to register ID 100.
                var message = Harness.Message(1,
                    "<Comtrex><Transaction Number=\"501\"><Register Number=\"3\"/></Transaction><TimeClock Number=\"8\"/><CashOperation Number=\"9\"/></Comtrex>");

                Harness.Run(new ComtrexPreParser(h.Repository, h.Configuration.ProcessID), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("501", sent.Number);
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(XParserType.COMTREX, sent.Parser);
                Assert.Equal("8", h.Single(XRequestType.TIME_CLOCKS).Number);
                Assert.Equal("9", h.Single(XRequestType.CASH_OPERATIONS).Number);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void InvalidXmlAndUnknownElementsAreMarked()
        {
            using (var h = new Harness())
            {
                // The root is never closed, so this body is invalid XML; the next one has a
                // well-formed Receipt child that is not a supported element.
                var invalid = Harness.Message(1, "<Comtrex>");
                var unknown = Harness.Message(2, "<Comtrex><Receipt/></Comtrex>");

                Harness.Run(new ComtrexPreParser(h.Repository, h.Configuration.ProcessID), invalid, unknown);

                Assert.Empty(h.Sent);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVALID_XML, invalid.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA, unknown.Status);
            }
        }
    }
}
