/*
 * Exercises the POSitouch pre-parser with Journal XML built by Entry, which fixes device 3, user 5
 * and check 7 and varies only the function name and extra content. One test expects a Start Check
 * followed by a card payment to become one transaction for check 7 on the harness register. The
 * other puts two Journal documents into a single message body. It expects each entry to be handled
 * separately, giving one time-clock and one cash record. An entry with an empty function name is
 * marked as invalid input.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class PositouchTests
    {
        private static string Entry(string function, string extra = "") =>
            "<Journal><JournalEntry><BusinessDate>05/03/2024</BusinessDate><TransactionDate>05/03/2024</TransactionDate>" +
            $"<TransactionTime>10: 15:00</TransactionTime><FunctionName>{function}</FunctionName><DeviceNumber>3</DeviceNumber>" +
            $"<UserNumber>5</UserNumber><CheckNumber>7</CheckNumber>{extra}</JournalEntry></Journal>";

        [Fact]
        public void CheckStartedAndPaidByCardIsSentAsTransaction()
        {
            using (var h = new Harness())
            {
                var start = Harness.Message(1, Entry("Start Check"));
                var card = Harness.Message(2, Entry("Credit/Other Cards"));

                Harness.Run(new PositouchPreParser(h.Repository, h.Configuration.ProcessID), start, card);

                // Start Check opens the sale as BeginSale; it must be sent as a transaction.
                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("7", sent.Number);
                // Device number 3 in the entry is expected to resolve to the harness register's ID
                // rather than be carried through as the number 3.
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(XParserType.POSITOUCH, sent.Parser);
                Assert.Equal(MessageStatus.PARSED, card.Status);
            }
        }

        [Fact]
        public void PunchAndCashOutAreSentAtOnceAndConcatenatedEntriesAreSplit()
        {
            using (var h = new Harness())
            {
                // Concatenating two Entry results gives one body with two root elements, which is
                // how the splitting of concatenated entries is exercised.
                var both = Harness.Message(1, Entry("Punch In") + Entry("Cash Out"));
                var noFunction = Harness.Message(2, Entry(""));

                Harness.Run(new PositouchPreParser(h.Repository, h.Configuration.ProcessID), both, noFunction);

                h.Single(XRequestType.TIME_CLOCKS);
                h.Single(XRequestType.CASH_OPERATIONS);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, noFunction.Status);
            }
        }
    }
}
