/*
 * Runs Gilbarco journal entries through GilbarcoPreParser via the shared Harness. It checks that a
 * begin entry and an end entry with the same transaction number are joined into one send carrying
 * both raw-data IDs. Bodies come either as Journal XML or as register, time, transaction, employee
 * and text fields separated by pipes or triple dashes.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Gilbarco;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class GilbarcoTests
    {
        /// <summary>
        /// Register 3 and employee 9 are fixed, so only the text and timestamp vary between the
        /// entries of one sale.
        /// </summary>
        private static string Journal(string text, string time = "05-Mar-2024 10:15:00 AM") =>
            $"<Journal><RegisterID>3</RegisterID><TermTransID>501</TermTransID><EmployeeID>9</EmployeeID><Timestamp>{time}</Timestamp><JournalText>{text}</JournalText></Journal>";

        [Fact]
        public void SaleFromBeginToEndIsSentAsTransaction()
        {
            using (var h = new Harness())
            {
                var begin = Harness.Message(1, Journal("Begin Sale"));
                var end = Harness.Message(2, Journal("End Sale", "05-Mar-2024 10:16:00 AM"));

                Harness.Run(new GilbarcoPreParser(h.Repository, h.Configuration.ProcessID), begin, end);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("501", sent.Number);
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(XParserType.GILBARCO, sent.Parser);
                // RawDataIDs lists both entries, begin first.
                Assert.Equal(new long[] { 1, 2 }, sent.RawDataIDs);
                Assert.Equal(MessageStatus.PARSED, end.Status);
            }
        }

        [Fact]
        public void PipeAndDashBodiesAreReadWhenTheBodyIsNotXml()
        {
            using (var h = new Harness())
            {
                var begin = Harness.Message(1, "3|05-Mar-2024 10:15:00 AM|502|9|SafeDrop transaction started");
                var end = Harness.Message(2, "3---05-Mar-2024 10:16:00 AM---502---9---Transaction finished");
                // Four fields instead of five make the input invalid, and employee 0 in the next
                // entry makes it unsupported.
                var tooFewFields = Harness.Message(3, "3|05-Mar-2024 10:15:00 AM|503|Begin Sale");
                var noEmployee = Harness.Message(4, "3|05-Mar-2024 10:15:00 AM|504|0|Begin Sale");

                Harness.Run(new GilbarcoPreParser(h.Repository, h.Configuration.ProcessID), begin, end, tooFewFields, noEmployee);

                // A SafeDrop text makes the whole transaction a cash operation.
                Assert.Equal("502", h.Single(XRequestType.CASH_OPERATIONS).Number);
                // Only transaction 502 is sent, and the two rejected entries add nothing.
                Assert.Single(h.Sent);
                Assert.Equal(MessageStatus.PARSED, end.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, tooFewFields.Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_DATA, noEmployee.Status);
            }
        }
    }
}
