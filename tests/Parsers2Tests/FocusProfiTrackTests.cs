/*
 * Tests for the Focus and ProfiTrack preparsers, created through Harness.Create by parser type.
 * Focus reads comma lines whose event number decides whether they join a check collection that is
 * sent as one transaction. ProfiTrack reads a tab-separated block per message. The tests also
 * check that a group whose request cannot be built is sent nowhere and marks every member invalid.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360DataInterface.Objects;
using Xunit;

namespace PrisaZa.Parsers2Tests
{
    public class FocusProfiTrackTests
    {
        /// <summary>
        /// 14 comma fields: [0] time, [2] amount, [3] event, [4] session, [6] check, [8] seat, [12] payment.
        /// </summary>
        private static string Focus(string time, string amount, int eventId, string payment = "x")
        {
            // Only time, amount, event and payment vary. Session, check and seat stay fixed, so
            // every line built here belongs to the same check.
            return $"03/05/2024 {time},x,{amount},{eventId},1,x,100,x,1,x,x,x,{payment},x";
        }

        [Fact]
        public void FocusCheckPaidByCardIsSentAsTransaction()
        {
            using (var h = new Harness())
            {
                var messages = new[]
                {
                    Harness.Message(1, Focus("10:00:00", "0.00", 16)),          // seat request (access check)
                    Harness.Message(2, Focus("10:01:00", "10.00", 20, "VISA")), // card payment
                    Harness.Message(3, Focus("10:02:00", "10.00", 21))          // balance due
                };
                // Events 16, 20 and 21 form one collection, which is sent once the balance due
                // arrives.
                Harness.Run(h.Create(ParserType.FOCUS), messages);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("1111000305", sent.Number);
                Assert.Equal(XParserType.FOCUS, sent.Parser);
                Assert.Equal(new long[] { 1, 2, 3 }, sent.RawDataIDs);
                // Each member of the sent group is marked PARSED, not only the last one.
                Assert.All(messages, m => Assert.Equal(MessageStatus.PARSED, m.Status));
            }
        }

        [Fact]
        public void FocusCheckThatCannotBeSentIsNotMarkedParsed()
        {
            using (var h = new Harness())
            {
                // A printer escape code is no XML character, so the check's raw data cannot be written.
                var messages = new[]
                {
                    Harness.Message(1, Focus("10:00:00", "0.00", 16)),
                    Harness.Message(2, Focus("10:01:00", "10.00", 20, "VI\u001bSA")),
                    Harness.Message(3, Focus("10:02:00", "10.00", 21))
                };
                Harness.Run(h.Create(ParserType.FOCUS), messages);

                Assert.Empty(h.Sent);
                // When the request cannot be built, all three grouped messages get the
                // invalid-input status, not only the one with the escape code.
                Assert.All(messages, m => Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, m.Status));
            }
        }

        [Fact]
        public void FocusLineWithoutFourteenFieldsIsRejected()
        {
            using (var h = new Harness())
            {
                // This line has only four comma fields, fewer than the 14 the parser needs.
                var message = Harness.Message(1, "03/05/2024 10:00:00,x,0.00,16");
                Harness.Run(h.Create(ParserType.FOCUS), message);

                Assert.Empty(h.Sent);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, message.Status);
            }
        }

        [Fact]
        public void FocusEventOutsideTheGroupedRangeIsParsedAndNotSent()
        {
            using (var h = new Harness())
            {
                // Event 37 lies outside the range that forms a collection. The message is accepted
                // as parsed, but it starts no group and nothing is sent.
                var message = Harness.Message(1, Focus("10:00:00", "0.00", 37));
                Harness.Run(h.Create(ParserType.FOCUS), message);

                Assert.Empty(h.Sent);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void FocusChangeDueThatOpensTheCheckIsCountedOnce()
        {
            using (var h = new Harness())
            {
                // The change due opens the collection; the seat request of 10:00 follows it.
                Harness.Run(h.Create(ParserType.FOCUS),
                    Harness.Message(1, Focus("10:02:00", "0.00", 22)),
                    Harness.Message(2, Focus("10:00:00", "0.00", 16)));

                // Single proves that only one transaction is sent even though event 22 opened the
                // collection. The expected number matches that of the card-paid check.
                Assert.Equal("1111000305", h.Single(XRequestType.TRANSACTIONS).Number);
            }
        }

        [Fact]
        public void ProfiTrackTransactionRowsAreSentAsTransactionOfTheRegister()
        {
            using (var h = new Harness())
            {
                // There are three tab-separated lines, starting with 1, 10 and 99. The seventh
                // field of the line starting with 10, 42, is expected as the transaction number.
                var body = "1\t1\t05/03/2024 10:00:00\t1\t05/03/2024 10:00:00\t1\n"
                         + "10\t500\t3\t1\t7\tJOHN\t42\t05/03/2024 10:15:00\t1\t0\t1\t0\t0\t9.50\t0\t0.86\t0\t\t\t100\t0\n"
                         + "99\t500";
                var message = Harness.Message(1, body);
                Harness.Run(h.Create(ParserType.PROFITRACK), message);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("42", sent.Number);
                // The register the harness sets up supplies the DeviceID.
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(new long[] { 1 }, sent.RawDataIDs);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }
    }
}
