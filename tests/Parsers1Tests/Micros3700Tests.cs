/*
 * Runs Micros 3700 printer text through Micros3700PreParser via the shared Harness. It checks that
 * a paid check becomes a transaction and that clock, till and system events reach their senders or
 * are marked unsupported.
 */
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Micros3700;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class Micros3700Tests
    {
        /// <summary>
        /// A line of equals signs closes every body in these tests.
        /// </summary>
        private const string End = "\r\n================================";

        /// <summary>
        /// CHK 1234 supplies the number the sent transaction is expected to carry.
        /// </summary>
        private const string Check =
            "CHK 1234\r\n101 JOHN   REG3\r\nTRN 1 MAR05'24 10:15AM\r\n--------------------------------\r\n1 BURGER  5.00\r\nPAYMENT $5.00" + End;

        [Fact]
        public void PaidCheckIsSentAsTransaction()
        {
            using (var h = new Harness())
            {
                var message = Harness.Message(1, Check);

                Harness.Run(new Micros3700PreParser(h.Repository, h.Configuration.ProcessID), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("1234", sent.Number);
                Assert.Equal(XParserType.MICROS3700, sent.Parser);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void EventTypesFoundInTheTextReachTheirSenders()
        {
            using (var h = new Harness())
            {
                // The event creator and the dispositor must agree on the type names, otherwise
                // nothing is sent.
                var clock = Harness.Message(1, "101 JOHN   REG3\r\nIN 03/05/24 10:00AM" + End);
                var till = Harness.Message(2, "101 JOHN   REG3\r\nClose Till" + End);
                var system = Harness.Message(3, "101 JOHN   REG3\r\nBlock Check Transfer" + End);
                // A merchant copy is parsed successfully but produces no transaction send.
                var merchantCopy = Harness.Message(4, "CHK 1300\r\nTRN 1 MAR05'24 10:20AM\r\nMERCHANT COPY" + End);

                Harness.Run(new Micros3700PreParser(h.Repository, h.Configuration.ProcessID), clock, till, system, merchantCopy);

                // Exactly one time clock comes from the IN line and one cash operation from Close
                // Till.
                h.Single(XRequestType.TIME_CLOCKS);
                h.Single(XRequestType.CASH_OPERATIONS);
                Assert.DoesNotContain(h.Sent, s => s.Message.Type == XRequestType.TRANSACTIONS);
                // The system event is not sent, which leaves its message marked as unsupported
                // data.
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA, system.Status);
                Assert.Equal(MessageStatus.PARSED, merchantCopy.Status);
            }
        }
    }
}
