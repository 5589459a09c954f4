/*
 * Runs the Panasonic 7900 and Toshiba pre-parsers, created through Harness.Create, on single XML
 * messages. A Panasonic body rooted at B with a Sale header description is expected to go out as
 * one transaction. The same shape under another root is marked as having no output. Ticket builds
 * Toshiba tickets from a transaction type, number 12 and a round-trip timestamp. A recent Sale
 * ticket becomes a transaction, a Logon ticket eight days old is rejected as not supported, and a
 * TransportContent without a Ticket is invalid input.
 */
using System;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360DataInterface.Objects;
using Xunit;

namespace PrisaZa.Parsers2Tests
{
    public class PanasonicToshibaTests
    {
        [Fact]
        public void Panasonic7900SaleItemIsSentAsTransaction()
        {
            using (var h = new Harness())
            {
                // The description attribute sits on a Header nested inside another Header within
                // item; Sale there is what the test expects to produce a transaction.
                var message = Harness.Message(1, "<B><D><item><Header><Header ejtt_sDescription=\"Sale\"/></Header></item></D></B>");
                Harness.Run(h.Create(ParserType.PANASONIC7900), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal(XParserType.PANASONIC7900, sent.Parser);
                Assert.Equal(new long[] { 1 }, sent.RawDataIDs);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void Panasonic7900BodyWithoutRootBIsIncompleteAndNotSent()
        {
            using (var h = new Harness())
            {
                var message = Harness.Message(1, "<X><D><item/></D></X>");
                Harness.Run(h.Create(ParserType.PANASONIC7900), message);

                Assert.Empty(h.Sent);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_OUTPUT_DATA, message.Status);
            }
        }

        private static string Ticket(string type, DateTimeOffset time)
        {
            // The o format writes the offset along with the time, so the timestamp keeps its exact
            // instant regardless of the test machine's local zone.
            return $"<X><TransportContent><Ticket><TicketHeader TransType=\"{type}\"><TransNum>12</TransNum><TransTimestamp>{time:o}</TransTimestamp></TicketHeader></Ticket></TransportContent></X>";
        }

        [Fact]
        public void ToshibaSaleTicketIsSentAsTransaction()
        {
            using (var h = new Harness())
            {
                // One hour back stays well within the seven days that
                // ToshibaTicketOlderThanSevenDaysIsRejected goes beyond.
                var message = Harness.Message(1, Ticket("Sale", DateTimeOffset.UtcNow.AddHours(-1)));
                Harness.Run(h.Create(ParserType.TOSHIBA), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("12", sent.Number);
                Assert.Equal(XParserType.TOSHIBA, sent.Parser);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void ToshibaTicketOlderThanSevenDaysIsRejected()
        {
            using (var h = new Harness())
            {
                // Eight days back passes the seven-day limit by a full day, so the time the run
                // takes cannot bring it back under.
                var old = Harness.Message(1, Ticket("Logon", DateTimeOffset.UtcNow.AddDays(-8)));
                var broken = Harness.Message(2, "<X><TransportContent/></X>");
                Harness.Run(h.Create(ParserType.TOSHIBA), old, broken);

                Assert.Empty(h.Sent);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA, old.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, broken.Status);
            }
        }
    }
}
