/*
 * Provides XML helpers for Aloha messages. Parse failures are turned into null, empty or default
 * results plus a log entry instead of exceptions. It also builds cash operation XML with an added
 * checksum element, merges element trees, and completes GND event XML. GenerateGndEventXml lets
 * the GND pre-parser fill in the body, then attaches any table transfer recorded for the same
 * check and business day and confirms the GND receipt in the check repository.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers
{
    internal class AlohaXmlParser : IAlohaXmlParser
    {
        private readonly ILogging _logger;

        public AlohaXmlParser(ILogging logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// On invalid XML, sets the message status to PREPARSER_ERROR_INVALID_XML and returns null,
        /// so callers must check for null.
        /// </summary>
        public XElement ParseBody(Message message)
        {
            try
            {
                return XElement.Parse(message.Body);
            }
            catch (Exception)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                _logger.Error($"Invalid xml (MessageID={message.ID}).");
                return null;
            }
        }

        /// <summary>
        /// A null body, a missing ReceivedOn attribute or unparsable text all give
        /// default(DateTime), that is DateTime.MinValue.
        /// </summary>
        public DateTime ParseBodyDate(XElement body)
        {
            if (!DateTime.TryParse(body?.Attribute("ReceivedOn")?.Value, out DateTime receivedOn))
            {
                return default(DateTime);
            }

            return receivedOn;
        }

        /// <summary>
        /// Returns the root's attribute named by item. A missing attribute or a body that is not
        /// XML gives an empty string.
        /// </summary>
        public string ParseBody(string body, string item)
        {
            try
            {
                return XElement.Parse(body)?.Attribute(item)?.Value ?? string.Empty;
            }
            catch (Exception)
            {
                _logger.Warning("Cannot parse message body.");
                return string.Empty;
            }
        }

        /// <summary>
        /// Appends a Checksum element with a value attribute to the parsed raw data. On failure, an
        /// empty posoutput element is returned so the send can still go ahead.
        /// </summary>
        public XElement GenerateCashOperationXml(CashOperation cashOperation)
        {
            try
            {
                XElement posoutput = XElement.Parse(cashOperation.RawData);
                var checksum = new XElement("Checksum", new XAttribute("value", cashOperation.Checksum));
                posoutput.Add(checksum);
                return posoutput;
            }
            catch (Exception)
            {
                _logger.Warning("Cannot generate cash operation xml");
                return new XElement("posoutput");
            }
        }

        /// <summary>
        /// For each child of parentB, the first equivalent child in parentA is merged recursively;
        /// otherwise the child is added to parentA. For example, merging B's Item id=1 holding X
        /// and Item id=2 into A's empty Item id=1 puts X under A's Item id=1 and adds Item id=2.
        /// Text and attributes of matched elements are not changed.
        /// </summary>
        public void MergeElements(XElement parentA, XElement parentB)
        {
            try
            {
                foreach (XElement b in parentB.Elements().ToList())
                {
                    bool found = false;
                    foreach (XElement a in parentA.Elements())
                    {
                        if (AreEquivalent(a, b))
                        {
                            MergeElements(a, b);
                            found = true;
                            break;
                        }
                    }

                    if (found == false)
                    {
                        parentA.Add(b);
                    }
                }
            }
            catch (Exception)
            {
                _logger.Warning("Cannot merge XElements");
            }
        }

        public XElement GenerateGndEventXml(XElement posoutput, IAlohaRepository repository, GndPreParser gndPreParser, Transaction alohaTransaction)
        {
            gndPreParser.CompleteMessageWithDictionary(posoutput);
            gndPreParser.ExtendMessageBySpyMessageData(alohaTransaction, posoutput);

            // GND bodies may wrap the check data in a GChkInfo element. When that element is
            // absent, the root itself is read.
            XElement rawMessage = posoutput.Element("GChkInfo") ?? posoutput;

            if (DateTime.TryParse(rawMessage.Element("DOB")?.Value, out DateTime businessDay))
            {
                try
                {
                    // The business day becomes an integer key in yyyyMMdd form, matching the key
                    // stored on table transfer records.
                    int businessDayKey = Convert.ToInt32(businessDay.ToString("yyyyMMdd"));
                    // A missing Checkid converts to 0, and non-numeric text throws a
                    // FormatException that is caught below.
                    long checkId = Convert.ToInt64(rawMessage.Element("Checkid")?.Value);
                    var tableTransferInfo = repository.CheckRepository.TableTransferCollection.FirstOrDefault(x => x.BusinessDayKey == businessDayKey && x.CheckID == checkId);
                    if (tableTransferInfo != null)
                    {
                        posoutput.Add(tableTransferInfo.AsXml());
                    }

                    // The receipt is confirmed whether or not a table transfer was found. If DOB
                    // does not parse, nothing is confirmed and nothing is added.
                    repository.CheckRepository.ConfirmGndReceive(checkId, businessDayKey);
                }
                catch (Exception e)
                {
                    _logger.Warning($"GND event invalid xml: {e.Message}.");
                }
            }

            return posoutput;
        }


        /// <summary>
        /// Elements match when their names are equal and either both have no attributes, or both
        /// have the same number of attributes and each attribute of a has a same-named attribute in
        /// b with an equal value. Attribute order does not matter, so T id=1 x=2 matches T x=2
        /// id=1.
        /// </summary>
        private static bool AreEquivalent(XElement a, XElement b)
        {
            if (a.Name != b.Name)
            {
                return false;
            }

            if (!a.HasAttributes && !b.HasAttributes)
            {
                return true;
            }

            if (!a.HasAttributes || !b.HasAttributes)
            {
                return false;
            }

            if (a.Attributes().Count() != b.Attributes().Count())
            {
                return false;
            }

            return a.Attributes().All(attA => b.Attributes(attA.Name).Count(attB => attB.Value == attA.Value) != 0);
        }
    }
}
