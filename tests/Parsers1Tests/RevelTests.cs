/*
 * Exercises the Revel pre-parser with single-event XML built by Event, whose order number defaults
 * to 21. The first test reuses one parser instance across two runs. After the first run, a started
 * order and an added item are held in WAITING with nothing sent. In the second run, the close
 * sends one transaction linking all three messages. The second test expects a clock-in to go out
 * immediately. It also expects an unrecognised function to be marked not supported and a
 * non-numeric order number to be marked invalid XML.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revel;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class RevelTests
    {
        private static string Event(string function, string number = "21") =>
            $"<Revel><Event><OrderNumber>{number}</OrderNumber><FunctionName>{function}</FunctionName><TransactionTime>10:15:00</TransactionTime></Event></Revel>";

        [Fact]
        public void CheckIsSentWhenClosedAndItsMessagesWaitUntilThen()
        {
            using (var h = new Harness())
            {
                // The same instance must serve both Run calls, because messages 1 and 2 from the
                // first call are expected in the transaction sent after the second.
                var parser = new RevelPreParser(h.Repository, h.Configuration.ProcessID);
                var start = Harness.Message(1, Event("Start Order"));
                var item = Harness.Message(2, Event("Add Item"));

                Harness.Run(parser, start, item);

                Assert.Empty(h.Sent);
                Assert.Equal(MessageStatus.WAITING, start.Status);

                var close = Harness.Message(3, Event("Close Order"));
                Harness.Run(parser, close);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("21", sent.Number);
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(new long[] { 1, 2, 3 }, sent.RawDataIDs);
                Assert.Equal(MessageStatus.PARSED, close.Status);
            }
        }

        [Fact]
        public void ClockEventIsSentAtOnceAndOtherFunctionsAreRejected()
        {
            using (var h = new Harness())
            {
                var clock = Harness.Message(1, Event("USER CLOCK IN", "0"));
                var unknown = Harness.Message(2, Event("Print Receipt"));
                // "x" is not a number; the test expects this to be reported as invalid XML even
                // though the markup itself is well formed.
                var noNumber = Harness.Message(3, Event("Add Item", "x"));

                Harness.Run(new RevelPreParser(h.Repository, h.Configuration.ProcessID), clock, unknown, noNumber);

                h.Single(XRequestType.TIME_CLOCKS);
                Assert.Equal(MessageStatus.PARSED, clock.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA, unknown.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVALID_XML, noNumber.Status);
            }
        }
    }
}
