using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    /// <summary>
    /// A model used for connecting tax_id (xml) with tax_name (xml) and tax_rate (xml).
    /// </summary>
    public class TaxInformation
    {
        /// <summary>
        /// tax_id (xml)
        /// </summary>
        public string TaxId { get; set; }

        /// <summary>
        /// tax_name (xml)
        /// </summary>
        public string TaxName { get; set; }

        /// <summary>
        /// tax_rate (xml)
        /// </summary>
        public decimal TaxRate { get; set; }

        /// <summary>
        /// Takes XElement and extracts data from the same in order to assign it to a new model.
        /// </summary>
        /// <param name="taxDictionaryMessageXML">xml element that should have tax data</param>
        /// <returns>list of taxes</returns>
        public static List<TaxInformation> TaxDictionaryIntoTaxInformations(XElement taxDictionaryMessageXML)
        {
            // Entries are unique by the TaxId and TaxName pair, and the first one seen wins. An
            // entry that repeats the pair with a different rate is dropped.
            var toReturn = new List<TaxInformation>();

            foreach (var xml in taxDictionaryMessageXML.Elements())
            {
                var newTax = new TaxInformation
                {
                    TaxId = xml?.Attribute("TaxId")?.Value ?? string.Empty,
                    TaxName = xml?.Attribute("TaxName")?.Value ?? string.Empty
                };

                // A missing rate becomes 0. With NumberStyles.Any and the invariant culture, a
                // value like "1,000.5" parses as 1000.5.
                if (decimal.TryParse(xml?.Attribute("TaxRate")?.Value ?? "0", System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal result))
                {
                    newTax.TaxRate = result;
                }
                else
                {
                    newTax.TaxRate = 0.0m;
                }

                if (!toReturn.Any(x => x.TaxId == newTax.TaxId && x.TaxName == newTax.TaxName))
                {
                    toReturn.Add(newTax);
                }
            }

            return toReturn;
        }
    }
}
