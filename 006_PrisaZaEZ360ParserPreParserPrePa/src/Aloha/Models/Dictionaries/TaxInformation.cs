/*
 * Turns a tax dictionary XML element into a list of tax entries, one per distinct id and name
 * pair, read from the direct children's TaxId, TaxName and TaxRate attributes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Dictionaries
{
    /// <summary>
    /// Defines the <see cref="TaxInformation" />.
    /// </summary>
    public class TaxInformation
    {
        /// <summary>
        /// Gets or sets the TaxId.
        /// </summary>
        public string TaxId { get; set; }

        /// <summary>
        /// Gets or sets the TaxName.
        /// </summary>
        public string TaxName { get; set; }

        /// <summary>
        /// Gets or sets the TaxRate.
        /// </summary>
        public decimal TaxRate { get; set; }

        /// <summary>
        /// The TaxDictionaryIntoTaxInformations.
        /// </summary>
        /// <param name="taxDictionaryMessageXML">Defines the taxDictionaryMessageXML<see cref="XElement"/>.</param>
        /// <returns>The <see cref="List{TaxInformation}"/>.</returns>
        public static List<TaxInformation> TaxDictionaryIntoTaxInformations(XElement taxDictionaryMessageXML)
        {
            var taxInformationList = new List<TaxInformation>();
            // The argument must be non-null; only direct children are read, and each one is
            // treated as one tax entry.
            foreach (var taxInformation in taxDictionaryMessageXML.Elements())
            {
                var taxInformationObject = new TaxInformation
                {
                    TaxId = taxInformation.Attribute("TaxId")?.Value ?? string.Empty,
                    TaxName = taxInformation.Attribute("TaxName")?.Value ?? string.Empty,
                };

                // The rate is parsed with the invariant culture, so "8.25" is 8.25 on any machine
                // locale; a missing attribute reads as "0", and unparsable text also gives zero.
                if (decimal.TryParse(taxInformation.Attribute("TaxRate")?.Value ?? "0", NumberStyles.Any, CultureInfo.InvariantCulture, out var taxRateParsed))
                {
                    taxInformationObject.TaxRate = taxRateParsed;
                }
                else
                {
                    taxInformationObject.TaxRate = decimal.Zero;
                }

                // The first child with a given id and name wins, so a later child with the same
                // pair but a different rate is dropped.
                if (!taxInformationList.Any(x => x.TaxId == taxInformationObject.TaxId && x.TaxName == taxInformationObject.TaxName))
                {
                    taxInformationList.Add(taxInformationObject);
                }
            }

            return taxInformationList;

        }
    }
}
