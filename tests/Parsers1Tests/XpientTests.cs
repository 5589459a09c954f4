/*
 * Exercises the Xpient pre-parser with xsMsg elements built by Event. Each element is preceded by
 * the characters 12 and carries register 3, user 5 and an order number that defaults to 10. The
 * first test expects FINALIZE_ORD to become a transaction for order 10 on the harness register.
 * The second runs one batch and expects the msg attribute to choose the output kind: CLK_IN gives
 * a time-clock record and CASH_SKIM a cash operation. A repeated identical CASH_SKIM is marked
 * duplicate, DRW_ADT is not supported, and text without an xsMsg element is an unknown message
 * type.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class XpientTests
    {
        /// <summary>
        /// The leading 12 sits outside the XML, so the xsMsg element has to be found inside a
        /// longer string; msgDate is one digit string holding date, time and milliseconds after the
        /// point.
        /// </summary>
        private static string Event(string msg, string order = "10") =>
            $"12<xsMsg msg=\"{msg}\" msgDate=\"20240305101500.000\"><regNo>3</regNo><usrId>5</usrId><ordNo>{order}</ordNo></xsMsg>";

        [Fact]
        public void FinalizedOrderIsSentAsTransaction()
        {
            using (var h = new Harness())
            {
                var message = Harness.Message(1, Event("FINALIZE_ORD"));

                Harness.Run(new XpientPreParser(h.Repository, h.Configuration.ProcessID), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("10", sent.Number);
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(XParserType.XPIENT, sent.Parser);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void EventNameDecidesKindAndUnusableEventsAreMarked()
        {
            using (var h = new Harness())
            {
                var clockIn = Harness.Message(1, Event("CLK_IN", "0"));
                var skim = Harness.Message(2, Event("CASH_SKIM", "11"));
                // Same body as skim; the test expects this later copy to be the duplicate and only
                // one cash operation, for order 11, to be sent.
                var repeat = Harness.Message(3, Event("CASH_SKIM", "11"));
                var drawer = Harness.Message(4, Event("DRW_ADT", "12"));
                var notXml = Harness.Message(5, "no event here");

                Harness.Run(new XpientPreParser(h.Repository, h.Configuration.ProcessID), clockIn, skim, repeat, drawer, notXml);

                h.Single(XRequestType.TIME_CLOCKS);
                Assert.Equal("11", h.Single(XRequestType.CASH_OPERATIONS).Number);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA, repeat.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA, drawer.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE, notXml.Status);
            }
        }
    }
}
