/*
 * Tests for the MaitreD preparser, run through Harness, which builds the repository and
 * configuration and collects what is sent. The messages show that -BEGIN- and -END- markers group
 * lines per source into one transaction, that a punch is sent on its own as a time clock, and that
 * a group only counts as parsed if its request could be built.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MaitreD;
using Xunit;

namespace PrisaZa.Parsers1Tests
{
    public class MaitreDTests
    {
        /// <summary>
        /// This source has four dot-separated parts. The last part, 3, is the register the body is
        /// expected to carry.
        /// </summary>
        private const string Source = "pos.store.till.3";

        [Fact]
        public void LinesFromBeginToEndAreSentAsOneTransaction()
        {
            using (var h = new Harness())
            {
                var begin = Harness.Message(1, "-BEGIN-", source: Source);
                var line = Harness.Message(2, "1 BURGER 5.00", source: Source);
                var end = Harness.Message(3, "-END-", source: Source);

                // Run hands the messages to the parser in the given order. Grouping depends on
                // that order.
                Harness.Run(new MaitreDPreParser(h.Repository, h.Configuration.ProcessID), begin, line, end);

                var sent = h.Single(XRequestType.TRANSACTIONS);
                Assert.Equal("24030510150000", sent.Number);
                Assert.Equal(XParserType.MAITRED, sent.Parser);
                // The markers are part of the transaction too, so all three raw data IDs are
                // listed.
                Assert.Equal(new long[] { 1, 2, 3 }, sent.RawDataIDs);
                Assert.Contains("register=\"3\"", sent.Body);
                // The status is checked on the closing marker, the message that completes and
                // sends the group.
                Assert.Equal(MessageStatus.PARSED, end.Status);
            }
        }

        [Fact]
        public void MarkersDecideGroupingPerSource()
        {
            using (var h = new Harness())
            {
                var parser = new MaitreDPreParser(h.Repository, h.Configuration.ProcessID);
                // The punch comes from a different source that also has a port suffix. It is sent
                // on its own as a time clock, whatever transaction is open on the other source.
                var punch = Harness.Message(1, "PUNCH IN 5", source: "pos.store.till.4:9100");
                var begin = Harness.Message(2, "-BEGIN-", source: Source);
                var empty = Harness.Message(3, "", source: Source);

                Harness.Run(parser, punch, begin, empty);

                h.Single(XRequestType.TIME_CLOCKS);
                // An empty body inside an open transaction is rejected and is not added to the
                // group.
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, empty.Status);

                // A new -BEGIN- on the same source closes the open transaction.
                Harness.Run(parser, Harness.Message(4, "-BEGIN-", source: Source));
                // Only ID 2 is listed, because the rejected empty message 3 never joined the group
                // and the new -BEGIN- 4 starts the next one.
                Assert.Equal(new long[] { 2 }, h.Single(XRequestType.TRANSACTIONS).RawDataIDs);
            }
        }

        [Fact]
        public void GroupThatCannotBeSentIsNotMarkedParsed()
        {
            using (var h = new Harness())
            {
                // The register comes from the fourth dot-separated part of the source, which this
                // one lacks, so building the punch's raw data throws.
                var punch = Harness.Message(1, "PUNCH IN 5", source: "till4:9100");

                Harness.Run(new MaitreDPreParser(h.Repository, h.Configuration.ProcessID), punch);

                Assert.Empty(h.Sent);
                // The failed punch gets the invalid-input status instead of PARSED, so it is not
                // reported as handled.
                Assert.Equal(MessageStatus.PREPARSER_ERROR_INVAILD_INPUT_DATA, punch.Status);
            }
        }
    }
}
