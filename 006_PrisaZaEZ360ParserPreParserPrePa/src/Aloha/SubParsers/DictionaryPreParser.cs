/*
 * Maintains three dictionary XML documents (promotions, item categories and taxes) in a shared
 * IAlohaDictionaries store, updating them from XML fragments that arrive in messages. Each method
 * ignores a fragment that is null, deep-equal to the current document, or deep-equal to any
 * fragment already recorded in DictionaryParts. Otherwise it copies the current document as a
 * backup and either replaces the document or merges the fragment into it through IAlohaXmlParser.
 * It then records the fragment, rebuilds derived data where the store offers that, and asks the
 * store to persist the result together with the backup. Any exception marks the message as invalid
 * XML and is logged instead of propagating.
 */
using System.Xml.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Dictionaries;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers
{
    class DictionaryPreParser : IDictionaryPreParser
    {
        /// <summary>
        /// Shared store that owns the current documents, their backup times and the list of
        /// fragments already applied; all three methods read and change it.
        /// </summary>
        private readonly IAlohaDictionaries _alohaDictionaries;
        private readonly IAlohaXmlParser _alohaXmlParser;
        private readonly ILogging _logger;

        public DictionaryPreParser(IAlohaDictionaries alohaDictionaries, IAlohaXmlParser alohaXmlParser, ILogging logger)
        {
            _logger = logger;
            _alohaXmlParser = alohaXmlParser;
            _alohaDictionaries = alohaDictionaries;
        }

        public void ParsePromotionMessage(XElement xmlElement, Message message)
        {
            try
            {
                // DictionaryParts is shared by all three dictionary types, so a fragment already
                // seen under one type is also skipped under the others; the Any scan is linear in
                // the number of stored parts.
                if (xmlElement != null && !XNode.DeepEquals(xmlElement, _alohaDictionaries.PromotionsXml) &&
                    !_alohaDictionaries.DictionaryParts.Any(part => XNode.DeepEquals(xmlElement, part)))
                {
                    // The deep copy is taken before the replacement or the merge, so the persisted
                    // backup reflects the state before this fragment.
                    var backupXml = _alohaDictionaries.PromotionsXml == null
                        ? null
                        : new XElement(_alohaDictionaries.PromotionsXml);

                    // Only the day of the month is compared, so a backup time on the 3rd and a
                    // message on the 3rd of another month count as the same day and lead to a
                    // merge.
                    if (_alohaDictionaries.PromotionsXml == null ||
                        _alohaDictionaries.PromotionsBackupTime.Day != message.UtcTime.Day)
                    {
                        _alohaDictionaries.PromotionsXml = xmlElement;
                    }
                    else
                    {
                        _alohaXmlParser.MergeElements(_alohaDictionaries.PromotionsXml, xmlElement);
                    }

                    _alohaDictionaries.DictionaryParts.Add(xmlElement);

                    // Runs after the replace-or-merge step, so the promotion bundle is built from
                    // the updated document.
                    _alohaDictionaries.PreparePromotionBundle();

                    _alohaDictionaries.UpdatePromotionsDictionaryFile(message, backupXml);
                }
            }
            catch (Exception e)
            {
                // Callers learn of the failure only through this status change, because the
                // exception is not rethrown.
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                _logger.Error($"Error while saving Promotions xml. Exception details: {e.Message}");
            }
        }

        public void ParseCategoryMessage(XElement xmlElement, Message message)
        {
            try
            {
                if (xmlElement != null && !XNode.DeepEquals(xmlElement, _alohaDictionaries.ItemCategoryXml) &&
                    !_alohaDictionaries.DictionaryParts.Any(part => XNode.DeepEquals(xmlElement, part)))
                {
                    var backupXml = _alohaDictionaries.ItemCategoryXml == null
                        ? null
                        : new XElement(_alohaDictionaries.ItemCategoryXml);

                    if (_alohaDictionaries.ItemCategoryXml == null ||
                        _alohaDictionaries.ItemCategoryBackupTime.Day != message.UtcTime.Day)
                    {
                        _alohaDictionaries.ItemCategoryXml = xmlElement;
                    }
                    else
                    {
                        _alohaXmlParser.MergeElements(_alohaDictionaries.ItemCategoryXml, xmlElement);
                    }

                    _alohaDictionaries.DictionaryParts.Add(xmlElement);
                    _alohaDictionaries.UpdateCategoryDictionaryFile(message, backupXml);
                }
            }
            catch (Exception e)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                _logger.Error($"Error while saving Promotions xml. Exception details: {e.Message}");
            }
        }

        public void ParseTaxDictionaryMessage(XElement xmlElement, Message message)
        {
            try
            {
                if (xmlElement != null && !XNode.DeepEquals(xmlElement, _alohaDictionaries.TaxDictionaryMessageXml) &&
                    !_alohaDictionaries.DictionaryParts.Any(part => XNode.DeepEquals(xmlElement, part)))
                {
                    var backupXml = _alohaDictionaries.TaxDictionaryMessageXml == null
                        ? null
                        : new XElement(_alohaDictionaries.TaxDictionaryMessageXml);

                    if (_alohaDictionaries.TaxDictionaryMessageXml == null ||
                        _alohaDictionaries.TaxBackupTime.Day != message.UtcTime.Day)
                    {
                        _alohaDictionaries.TaxDictionaryMessageXml = xmlElement;
                    }
                    else
                    {
                        _alohaXmlParser.MergeElements(_alohaDictionaries.TaxDictionaryMessageXml, xmlElement);
                    }

                    _alohaDictionaries.DictionaryParts.Add(xmlElement);

                    // Tax information is rebuilt before saving; the category method has no
                    // matching rebuild step.
                    _alohaDictionaries.PrepareTaxInformation();
                    _alohaDictionaries.UpdateTaxDictionaryFile(message, backupXml);
                }
            }
            catch (Exception e)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                _logger.Error($"Error while saving Promotions xml. Exception details {e.Message}");
            }
        }
    }
}
