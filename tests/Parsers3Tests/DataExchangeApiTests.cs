/*
 * Exercises how the pre-parser groups messages by their TransID attribute into packages. A lone
 * message holding a Transaction is sent at once as a TRANSACTIONS request. Parts that share a
 * TransID are held and merged until one of them contains the text TransmissionEnd. A message
 * without TransID is rejected. Each test feeds a list to Parse, then reads the Harness's Sent list
 * and the messages' statuses.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.DATAEXCHANGEAPI;
using Xunit;

namespace PrisaZa.Parsers3Tests
{
    [Collection("ParserEvents")]
    public class DataExchangeApiTests
    {
        [Fact]
        public void SinglePartTransactionIsSentAtOnce()
        {
            using (var h = new Harness())
            {
                // The Number inside Transaction, 101, is what the sent request's Number must
                // carry.
                var message = Harness.Message(1, "<M TransID=\"9\"><Transaction><Number>101</Number></Transaction></M>");
                new DATAEXCHANGEAPIPreParser(h.Repository, h.Configuration.ProcessID).Parse(new List<Message> { message });

                var sent = Assert.Single(h.Sent);
                Assert.Equal(XRequestType.TRANSACTIONS, sent.Type);
                Assert.Equal(XParserType.DATAEXCHANGEAPI, sent.Parser);
                Assert.Equal("101", sent.Number);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }

        [Fact]
        public void MessageOfAnOpenPackageIsMergedNotSentAndOneWithoutTransIdIsRejected()
        {
            using (var h = new Harness())
            {
                var parser = new DATAEXCHANGEAPIPreParser(h.Repository, h.Configuration.ProcessID);
                var messages = new List<Message>
                {
                    Harness.Message(1, "<M TransID=\"7\"><Header Store=\"1\"/></M>"),
                    Harness.Message(2, "<M TransID=\"7\"><Transaction Line=\"1\"/></M>"),
                    Harness.Message(3, "<M><Transaction><Number>5</Number></Transaction></M>")
                };
                // Messages 1 and 2 share TransID 7 and neither holds TransmissionEnd, so that
                // package stays open; message 3 has no TransID at all.
                parser.Parse(messages);

                // Nothing goes out: the open package is held, and message 3 ends in
                // PREPARSER_ERROR_INVALID_XML instead of being sent, even though it holds a
                // Transaction.
                Assert.Empty(h.Sent);
                // The merged part counts as parsed although its package has not been sent yet.
                Assert.Equal(MessageStatus.PARSED, messages[1].Status);
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVALID_XML, messages[2].Status);
            }
        }

        [Fact]
        public void PartsEndingInTransmissionEndAreMergedAndSentOnceAsTheirType()
        {
            using (var h = new Harness())
            {
                var messages = new List<Message>
                {
                    Harness.Message(1, "<M TransID=\"8\"><Header Store=\"1\"/></M>"),
                    Harness.Message(2, "<M TransID=\"8\"><Transaction><Number>7100</Number></Transaction></M>"),
                    Harness.Message(3, "<M TransID=\"8\"><Total>5.00</Total>TransmissionEnd</M>"),
                    Harness.Message(4, "<M TransID=\"9\"><Transaction><Number>7101</Number></Transaction></M>")
                };
                new DATAEXCHANGEAPIPreParser(h.Repository, h.Configuration.ProcessID).Parse(messages);

                // Two sends are expected: message 4 on its own and messages 1 to 3 as one package,
                // recorded in that order.
                Assert.Equal(2, h.Sent.Count);
                Assert.Equal("7101", h.Sent[0].Number);
                Assert.Equal(XRequestType.TRANSACTIONS, h.Sent[1].Type);
                // RawDataIDs lists the message ID of every merged part, in message order.
                Assert.Equal(new long[] { 1, 2, 3 }, h.Sent[1].RawDataIDs);
            }
        }
    }
}
