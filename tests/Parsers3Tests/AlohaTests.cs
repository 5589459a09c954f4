/*
 * Exercises the Aloha pre-parser by calling Parse directly, without BeforeParse or AfterParse, on
 * SpyMessage events of check 5 built by Spy. An open check keeps its messages WAITING until a
 * CLOSE_CHECK in a later Parse call sends one transaction over all of them. An ItemCategoryMessage
 * earlier in the same batch supplies the item id even when the Aloha folder under the application
 * base directory is absent. For a reopened check, a handler on ParserEventModule's ReceiveMessages
 * event supplies the earlier settlement. The check is then sent with only the amounts added since
 * that settlement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360DataInterface.Objects;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha;
using Xunit;

namespace PrisaZa.Parsers3Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters here because the reopen
    /// test subscribes to the single ParserEventModule instance.
    /// </summary>
    [Collection("ParserEvents")]
    public class AlohaTests
    {
        /// <summary>Events of check 5, ten seconds apart from noon today.</summary>
        private static Message Spy(long id, string type, string extra = "")
        {
            // Each ID adds ten seconds, so message 1 is at 12:00:10 and message 11 at 12:01:50,
            // keeping event times in ID order.
            var time = DateTime.Today.AddHours(12).AddSeconds(id * 10);
            // EventTime holds only the time of day and ReceivedOn the full date and time, both
            // from the same instant; extra is spliced in as raw attributes before the closing
            // slash.
            var message = Harness.Message(id, $"<SpyMessage CheckID=\"5\" TransactionType=\"{type}\" EventTime=\"{time:HH:mm:ss}\" ReceivedOn=\"{time:yyyy-MM-ddTHH:mm:ss}\" {extra}/>");
            // The message times are overwritten so they match the times written into the body.
            message.UtcTime = time;
            message.LocalTime = time;
            return message;
        }

        [Fact]
        public void OpenCheckWaitsAndIsSentAsOneTransactionWhenClosed()
        {
            using (var h = new Harness())
            {
                var parser = new AlohaPreParser(h.Repository, h.Configuration, h.Configuration.ProcessID);

                var first = new List<Message> { Spy(1, "ADD_ITEM", "Description=\"Burger\" Quantity=\"1\" Amount=\"5.00\"") };
                parser.Parse(first);

                Assert.Empty(h.Sent);
                Assert.Equal(MessageStatus.WAITING, first[0].Status);

                var second = new List<Message> { Spy(2, "CLOSE_CHECK") };
                parser.Parse(second);

                // Assert.Single also shows the ADD_ITEM from the first call was not sent on its
                // own.
                var sent = Assert.Single(h.Sent);
                Assert.Equal(XRequestType.TRANSACTIONS, sent.Type);
                Assert.Equal(XParserType.ALOHA, sent.Parser);
                Assert.Equal("5", sent.Number);
                Assert.Equal(h.Register.ID, sent.DeviceID);
                Assert.Equal(new long[] { 1, 2 }, sent.RawDataIDs);
                Assert.Equal(MessageStatus.PARSED, second[0].Status);
            }
        }

        [Fact]
        public void WithoutTheAlohaFolderTheItemCategoryStillGivesItemsTheirId()
        {
            // Removing the folder first makes the test cover the case where it is absent, whatever
            // earlier runs left behind.
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Aloha");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);

            using (var h = new Harness())
            {
                var parser = new AlohaPreParser(h.Repository, h.Configuration, h.Configuration.ProcessID);
                // The category message comes first in the batch, so its item with short name Soup
                // is known when the ADD_ITEM described as Soup arrives.
                parser.Parse(new List<Message> { Harness.Message(1, "<ItemCategoryMessage><Item ItemId=\"4711\" ItemShortName=\"Soup\"/></ItemCategoryMessage>"), Spy(2, "ADD_ITEM", "Description=\"Soup\" Amount=\"3.00\""), Spy(3, "CLOSE_CHECK") });

                // 4711 in the sent body shows the Soup description was matched to the category
                // entry's ItemId.
                Assert.Contains("ItemId=\"4711\"", Assert.Single(h.Sent).Body);
            }
        }

        [Fact]
        public void ReopenedCheckCarriesOnlyTheDifferenceFromTheEarlierSettlement()
        {
            using (var h = new Harness())
            {
                var parser = new AlohaPreParser(h.Repository, h.Configuration, h.Configuration.ProcessID);
                // First settlement: total 25.00, made of subtotal 23.00 and tax 2.00.
                var settled = new List<Message> { Spy(1, "ADD_ITEM", "Description=\"Burger\" Amount=\"25.00\""), Spy(2, "TOTAL", "Amount=\"25.00\""), Spy(3, "SUBTOTAL", "Amount=\"23.00\""), Spy(4, "TAX", "Amount=\"2.00\""), Spy(5, "CLOSE_CHECK") };
                parser.Parse(settled);

                // The controller answers the reopen request from the stored messages.
                EventHandler<PreParserMessagesEventArgs> stored = (s, e) => e.Messages = settled;
                // The subscription is process-wide, so the finally block must remove the handler;
                // otherwise later tests would keep receiving this settled list.
                ParserEventModule.GetInstance().ReceiveMessages += stored;
                try
                {
                    // After the reopen the check totals 30.00 with tax 2.40; against the first
                    // settlement this gives 30.00 − 25.00 = 5.00 in total and 2.40 − 2.00 = 0.40
                    // in tax, the values asserted below.
                    parser.Parse(new List<Message> { Spy(6, "REOPEN_CHECK"), Spy(7, "ADD_ITEM", "Description=\"Fries\" Amount=\"5.00\""), Spy(8, "TOTAL", "Amount=\"30.00\""), Spy(9, "SUBTOTAL", "Amount=\"27.60\""), Spy(10, "TAX", "Amount=\"2.40\""), Spy(11, "CLOSE_CHECK") });
                }
                finally
                {
                    ParserEventModule.GetInstance().ReceiveMessages -= stored;
                }

                // Two messages are expected: the first settlement and the reopened check.
                Assert.Equal(2, h.Sent.Count);
                var reopened = XElement.Parse(h.Sent[1].Body);
                // The reopened body is expected to flag the reopen in a CheckReopened element, and
                // its SpyMessage amounts to be differences rather than full values.
                Assert.Equal("True", reopened.Element("CheckReopened").Attribute("IsCheckReopened").Value);
                Assert.Equal("5.00", reopened.Elements("SpyMessage").Single(a => a.Attribute("TransactionType").Value == "TOTAL").Attribute("Amount").Value);
                Assert.Equal("0.40", reopened.Elements("SpyMessage").Single(a => a.Attribute("TransactionType").Value == "TAX").Attribute("Amount").Value);
            }
        }
    }
}
