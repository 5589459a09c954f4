using PrisaZa.BriteFen.Objects.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Dictionaries
{
    /// <summary>
    /// Contains dictionaries that are outputted from the agent
    /// </summary>
    internal interface IAlohaDictionaries
    {
        #region VISIBLE METHODS
        /// <summary>
        /// Loads all of the dictionaries
        /// </summary>
        void LoadDictionaries();

        /// <summary>
        /// Load dictionary for promotion bundle.
        /// </summary>
        void PreparePromotionBundle();

        /// <summary>
        /// Update the List of promotionBundle
        /// </summary>
        /// <param name="message">Message to parse</param>
        /// <param name="previousState">Previous state of dictionary for all categories</param>
        void UpdatePromotionsDictionaryFile(Message message, XElement previousState);

        /// <summary>
        /// Update the Dictionary file for all categorys
        /// </summary>
        /// <param name="message">Message to parse</param>
        /// <param name="previousState">Previous state of dictionary for all categories</param>
        void UpdateCategoryDictionaryFile(Message message, XElement previousState);

        /// <summary>
        /// Load dictionary for tax information.
        /// </summary>
        void PrepareTaxInformation();

        /// <summary>
        /// Update the List of TaxInformation
        /// </summary>
        /// <param name="message">Message to parse</param>
        /// <param name="previousState">Previous state of dictionary for all categories</param>
        void UpdateTaxDictionaryFile(Message message, XElement previousState);

        /// <summary>
        /// List of Combo mappings. Key = Combo Selection, Value = Derived from.
        /// </summary>
        List<PromotionBundle> PromotionBundles { get; set; }

        /// <summary>
        /// Xml element of the category file saved in memory
        /// </summary>
        XElement ItemCategoryXml { get; set; }

        /// <summary>
        /// List of TaxInformation mappings 
        /// </summary>
        List<TaxInformation> TaxInformationList { get; set; }

        /// <summary>
        /// Xml element of the saved Promotion file
        /// </summary>
        XElement PromotionsXml { get; set; }

        /// <summary>
        /// Xml element of the saved tax dictionary file
        /// </summary>
        XElement TaxDictionaryMessageXml { get; set; }

        /// <summary>
        /// Save all Dictionaries
        /// The dictionaries to save for item categories and for tax contains one star
        /// (e.g "* _EOD RECEIPT Table: 6  User: DEFAULT CourseSequence: 1 : 07/09/2021 2:33 PM - 249871FC") 
        /// This star divides the list of dictionaries. a part before the star is using the time from the Top Message
        /// a part after the star is using the time from the dictionary message
        /// the dictionaries for promotion contains two stars (e.g "* _EOD RECEIPT PRINTED Register:3 Server:DEFAULT Table:34 01-11-2021 10:10:34*** " )
        /// (e.g "* _EOD RECEIPT PRINTED Register:3 Server:DEFAULT Table:1 08-08-2021 04:31:35*** " )
        /// this dictionaries are saved as String.
        /// </summary>
        List<XElement> DictionaryParts { get; set; }

        /// <summary>
        /// Last time, promotion dictionary where modified
        /// </summary>
        DateTime PromotionsBackupTime { get; set; }

        /// <summary>
        /// Last time, categories dictionary where modified
        /// </summary>
        DateTime ItemCategoryBackupTime { get; set; }

        /// <summary>
        /// The last time the tax dictionary was modified, which matches the pattern of the
        /// promotions and category backup times.
        /// </summary>
        DateTime TaxBackupTime { get; set; }

        #endregion VISIBLE METHODS
    }
}
