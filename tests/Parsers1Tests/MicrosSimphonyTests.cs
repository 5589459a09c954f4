/*
 * Exercises the Micros Simphony pre-parser with opsEvent XML built by two helpers. Event wraps an
 * event name and an optional check element in a fixed header for workstation 3. Check supplies
 * check 77. One test sends a BeginCheck behind an "ISL: " prefix, then a CloseCheck, and expects
 * one transaction for check 77 built from both raw messages. The other expects ClockIn and
 * CashPull to go out at once as time-clock and cash records. In the same test, an unhandled event
 * name and a body that is not an opsEvent each get their own error status.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class MicrosSimphonyTests
    {
        /// <summary>
        /// check defaults to empty, so events without a check carry an empty eventBody element.
        /// </summary>
        private static string Event(string name, string check = "") =>
            "<opsEvent><eventHeader><eventName>" + name + "</eventName><timestamp><localDate>2024-03-05</localDate><localTime>10:15:00</localTime></timestamp>" +
            "<workstation><name>WS3</name><objectNumber>3</objectNumber></workstation></eventHeader><eventBody>" + check + "</eventBody></opsEvent>";

        /// <summary>
        /// The element name is a parameter so the same guid and number can appear as checkOpen in
        /// the opening event and as check in the closing one.
        /// </summary>
        private static string Check(string element = "check") => $"<{element}><guid>G-77</guid><checkNumber>77</checkNumber></{element}>";

        [Fact]
        public void CheckIsSentWhenClosed()
        {
            using (var h = new Harness())
            {
                // The "ISL: " text before the XML is expected to be tolerated; RawDataIDs 1 and 2
                // below show the begin message still counts toward the transaction.
                var begin = Harness.Message(1, "ISL: " + Event("BeginCheck", Check("checkOpen")));
                var close = Harness.Message(2, Event("CloseCheck", Check()));

                Harness.Run(new MicrosSimphonyPreParser(h.Repository, h.Configuration), begin, close);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("77", sent.Number);
                Assert.Equal(XParserType.MICROSSIMPHONY, sent.Parser);
                // Both the opening and the closing message are expected to be linked to the one
                // transaction, in ID order.
                Assert.Equal(new long[] { 1, 2 }, sent.RawDataIDs);
                Assert.Equal(MessageStatus.PARSED, close.Status);
            }
        }

        [Fact]
        public void RegisterEventsAreSentAtOnceAndOthersMarked()
        {
            using (var h = new Harness())
            {
                var clockIn = Harness.Message(1, Event("ClockIn"));
                var pull = Harness.Message(2, Event("CashPull"));
                var other = Harness.Message(3, Event("SignIn"));
                var unformatted = Harness.Message(4, "<other/>");

                Harness.Run(new MicrosSimphonyPreParser(h.Repository, h.Configuration), clockIn, pull, other, unformatted);

                h.Single(XRequestType.TIME_CLOCKS);
                h.Single(XRequestType.CASH_OPERATIONS);
                // SignIn is well-formed but not a handled event name, so it gets a different
                // status from a body that lacks the opsEvent structure entirely.
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_MESSAGE_TYPE, other.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, unformatted.Status);
            }
        }
    }
}
