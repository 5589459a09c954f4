/*
 * Checks that the pre-parser passes each raw message through unchanged as a DATA request. The
 * Harness collects what ParserEventModule raises, and the test reads the body's RawData element,
 * the source message ID and the message's final status.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Applebees;
using Xunit;

namespace PrisaZa.Parsers3Tests
{
    [Collection("ParserEvents")]
    public class ApplebeesTests
    {
        [Fact]
        public void EveryMessageIsForwardedAsDataAndMarkedParsed()
        {
            using (var h = new Harness())
            {
                var message = Harness.Message(1, "CHECK 12 TOTAL 9.50");
                new ApplebeesPreParser(h.Repository, h.Configuration.ProcessID).Parse(new List<Message> { message });

                var sent = Assert.Single(h.Sent);
                Assert.Equal(XRequestType.DATA, sent.Type);
                Assert.Equal(XParserType.APPLEBEES, sent.Parser);
                // Sent.Body is XML here, and the raw text must come back exactly from its RawData
                // child.
                Assert.Equal("CHECK 12 TOTAL 9.50", XElement.Parse(sent.Body).Element("RawData").Value);
                Assert.Equal(new long[] { 1 }, sent.RawDataIDs);
                Assert.Equal(MessageStatus.PARSED, message.Status);
            }
        }
    }
}
