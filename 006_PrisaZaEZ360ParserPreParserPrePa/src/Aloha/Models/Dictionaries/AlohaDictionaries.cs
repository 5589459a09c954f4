/*
 * Keeps three Aloha reference documents (promotions, item categories and taxes) as XML elements in
 * memory and mirrors each one to a file in an Aloha folder beside the program. LoadDictionaries
 * reads all three files at start. It writes an empty root-only file first when one is missing, and
 * turns the promotions and tax documents into PromotionBundles and TaxInformationList. Each Update
 * method takes the element the caller held before and writes the file only when the property now
 * holds a different element object. It stamps the matching backup time from the message. Load
 * failures are only logged, while save failures are logged and also flag the message with a
 * disk-access status.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Helpers;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Dictionaries
{
    internal class AlohaDictionaries : IAlohaDictionaries
    {
        /// <summary>
        /// url to take from location
        /// </summary>
        private const string PromotionsXmlUrl = "/Aloha/Promotions.xml";

        /// <summary>
        /// url to take from location
        /// </summary>
        private const string ItemCategoryXmlUrl = "/Aloha/ItemCategory.xml";

        /// <summary>
        /// url to take from location
        /// </summary>
        private const string TaxDictionaryMessageUrl = "/Aloha/TaxDictionaryMessage.xml";

        /// <summary>
        /// Base directory with any trailing slash removed; every file path is this plus a constant
        /// starting with a slash, e.g. "/opt/app" + "/Aloha/Promotions.xml".
        /// </summary>
        private readonly string _path;
        private readonly ILogging _logger;



        /// <summary>
        /// Rebuilt from PromotionsXml by LoadPromotions or PreparePromotionBundle; it keeps its
        /// last value if a load fails.
        /// </summary>
        public List<PromotionBundle> PromotionBundles { get; set; }

        public XElement ItemCategoryXml { get; set; }

        /// <summary>
        /// Rebuilt from TaxDictionaryMessageXml by LoadTaxDictionary or PrepareTaxInformation.
        /// </summary>
        public List<TaxInformation> TaxInformationList { get; set; }

        public XElement PromotionsXml { get; set; }


        public XElement TaxDictionaryMessageXml { get; set; }

        public List<XElement> DictionaryParts { get; set; }

        /// <summary>
        /// Set from the message time as soon as a changed promotions element is seen, before the
        /// save is tried, so it advances even when the write then fails.
        /// </summary>
        public DateTime PromotionsBackupTime { get; set; }

        public DateTime ItemCategoryBackupTime { get; set; }

        public DateTime TaxBackupTime { get; set; }

        public AlohaDictionaries(ILogging logger)
        {
            // The lists start empty so they are non-null even when a later load fails.
            PromotionBundles = new List<PromotionBundle>();
            TaxInformationList = new List<TaxInformation>();
            DictionaryParts = new List<XElement>();
            // The program's folder: under Mono the process module is the runtime, not the program.
            _path = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            _logger = logger;
        }
        /// <summary>
        /// Each loader catches its own exceptions, so a failure in one still lets the next ones
        /// run.
        /// </summary>
        public void LoadDictionaries()
        {
            LoadPromotions();
            LoadItemCategory();
            LoadTaxDictionary();
        }

        /// <summary>
        /// PromotionsXml must be non-null, because the converter enumerates its children directly.
        /// </summary>
        public void PreparePromotionBundle()
        {
            PromotionBundles = PromotionBundle.PromotionXmlIntoPromotionBundles(PromotionsXml);
        }

        /// <summary>
        /// TaxDictionaryMessageXml must be non-null for the same reason.
        /// </summary>
        public void PrepareTaxInformation()
        {
            TaxInformationList = TaxInformation.TaxDictionaryIntoTaxInformations(TaxDictionaryMessageXml);
        }

        public void UpdatePromotionsDictionaryFile(Message message, XElement previousState)
        {
            // XElement does not overload !=, so this is a reference comparison: a new element
            // object triggers a save, but edits made in place to the same element passed as
            // previousState do not.
            if (previousState != PromotionsXml)
            {
                PromotionsBackupTime = message.UtcTime;
                try
                {
                    // The folder is created when absent so Save has a directory to write into.
                    if (Directory.Exists($"{_path}/Aloha"))
                    {
                        PromotionsXml.Save($"{_path}{PromotionsXmlUrl}");
                    }
                    else
                    {
                        Directory.CreateDirectory($"{_path}/Aloha");
                        PromotionsXml.Save($"{_path}{PromotionsXmlUrl}");
                    }
                }
                catch (Exception ex)
                {
                    // The in-memory element keeps the new content while the file on disk keeps its
                    // old content.
                    message.Status = MessageStatus.PREPARSER_ERROR_DISC_ACCESS;
                    _logger.Error($"Error while saving ItemCategory xml. Exception details {ex.Message}");
                }

            }
        }

        public void UpdateCategoryDictionaryFile(Message message, XElement previousState)
        {
            // Same reference comparison as for promotions.
            if (previousState != ItemCategoryXml)
            {
                ItemCategoryBackupTime = message.UtcTime;
                try
                {
                    if (Directory.Exists($"{_path}/Aloha"))
                    {
                        ItemCategoryXml.Save($"{_path}{ItemCategoryXmlUrl}");
                    }
                    else
                    {
                        Directory.CreateDirectory($"{_path}/Aloha");
                        ItemCategoryXml.Save($"{_path}{ItemCategoryXmlUrl}");
                    }
                }
                catch (Exception ex)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_DISC_ACCESS;
                    _logger.Error($"Error while saving ItemCategory xml. Exception details {ex.Message}");
                }
            }
        }

        public void UpdateTaxDictionaryFile(Message message, XElement previousState)
        {
            // Same reference comparison as for promotions.
            if (previousState != TaxDictionaryMessageXml)
            {
                TaxBackupTime = message.UtcTime;
                try
                {
                    if (Directory.Exists($"{_path}/Aloha"))
                    {
                        TaxDictionaryMessageXml.Save($"{_path}{TaxDictionaryMessageUrl}");
                    }
                    else
                    {
                        Directory.CreateDirectory($"{_path}/Aloha");
                        TaxDictionaryMessageXml.Save($"{_path}{TaxDictionaryMessageUrl}");
                    }
                }
                catch (Exception ex)
                {
                    // The backup time was already advanced above even though the save failed.
                    message.Status = MessageStatus.PREPARSER_ERROR_DISC_ACCESS;
                    _logger.Error($"Error while saving TaxDictionary xml. Exception details {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Loads promotions from disk after first
        /// </summary>
        private void LoadPromotions()
        {
            try
            {
                // If the file is missing, an empty root file is written first so the load below
                // always has a file; the Aloha directory is created first, as the save paths do.
                if (!File.Exists($"{_path}{PromotionsXmlUrl}"))
                {
                    _logger.Warning("Promotions xml not exist, creating new one.");
                    var xml = new XElement("PromotionMessage");
                    Directory.CreateDirectory($"{_path}/Aloha");
                    File.WriteAllText($"{_path}{PromotionsXmlUrl}", xml.ToString());
                }

                // XElement.Load throws on malformed content; the catch then leaves both
                // PromotionsXml and PromotionBundles at their previous values.
                PromotionsXml = XElement.Load($"{_path}{PromotionsXmlUrl}");
                if (PromotionsXml != null)
                {
                    PromotionBundles = PromotionBundle.PromotionXmlIntoPromotionBundles(PromotionsXml);
                }
                _logger.Information("Promotions xml loaded correctly.");
            }
            catch (Exception ex)
            {
                _logger.Error($"Cannot load xml data from promotions xml. Exception message: {ex.Message}");
            }
        }

        /// <summary>
        /// Loads ItemCategory from disk after first
        ///</summary>
        private void LoadItemCategory()
        {
            try
            {
                if (!File.Exists($"{_path}{ItemCategoryXmlUrl}"))
                {
                    _logger.Warning("ItemCategory xml not exist, creating new one.");
                    // A missing file becomes an element with this root name and no children, which
                    // loads as an empty dictionary.
                    var xml = new XElement("ItemCategoryMessage");
                    Directory.CreateDirectory($"{_path}/Aloha");
                    File.WriteAllText($"{_path}{ItemCategoryXmlUrl}", xml.ToString());
                }

                ItemCategoryXml = XElement.Load($"{_path}{ItemCategoryXmlUrl}");
                _logger.Information("ItemCategory xml loaded correctly.");
                ItemCategoryXml = XElement.Load($"{_path}{ItemCategoryXmlUrl}");

            }
            catch (Exception ex)
            {
                _logger.Error($"Cannot load xml data from ItemCategory xml. Exception message: {ex.Message}");
            };
        }

        /// <summary>
        /// Loads taxDictionary from disk after first
        /// </summary>
        private void LoadTaxDictionary()
        {
            try
            {
                if (!File.Exists($"{_path}{TaxDictionaryMessageUrl}"))
                {
                    _logger.Warning("TaxDictionaryMessage xml not exist, creating new one.");
                    // An empty tax file has this root name; the converter reads only its children,
                    // so an empty file yields an empty tax list.
                    var xml = new XElement("TenderMessage");
                    Directory.CreateDirectory($"{_path}/Aloha");
                    File.WriteAllText($"{_path}{TaxDictionaryMessageUrl}", xml.ToString());
                }

                TaxDictionaryMessageXml = XElement.Load($"{_path}{TaxDictionaryMessageUrl}");

                if (TaxDictionaryMessageXml != null)
                {
                    // The tax list is rebuilt on each successful load and left unchanged when the
                    // load throws.
                    TaxInformationList = TaxInformation.TaxDictionaryIntoTaxInformations(TaxDictionaryMessageXml);
                }

                _logger.Information("TaxDictionaryMessage xml loaded correctly.");
            }
            catch (Exception ex)
            {
                _logger.Error($"Cannot load xml data from TaxDictionaryMessage xml. Exception message: {ex.Message}");
            };
        }
    }
}
