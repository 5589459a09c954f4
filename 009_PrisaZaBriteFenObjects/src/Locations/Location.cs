/*
 * Location entity holding its brand, regional codes and timezone, plus its child controllers,
 * products, discounts and payments. The constructor sets US, EN-US and USD defaults and creates
 * empty collections. The collections have no setters, so callers add to the existing instances.
 * AsXml emits a short summary element, and GetController picks a controller by model, with a
 * fallback.
 */
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class Location : DBObject
    {
        public Location()
        {
            CountryCode = "US";
            LanguageCode = "EN-US";
            CurrencyCode = "USD";
            Controllers = new Collection<Controller>();
            Products = new Collection<Product>();
            Discounts = new Collection<Discount>();
            Payments = new Collection<Payment>();
        }

        public char Status { get; set; }
        public string Identification { get; set; }
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
        public string CurrencyCode { get; set; }
        public Guid GUID { get; set; }
        public Brand Brand { get; set; }
        public Int16 UTC { get; set; }
        public string TimezoneName { get; set; }
        /// <summary>
        /// Json.NET skips Controllers, Products and Discounts when serializing; Payments is not
        /// marked, so it is written.
        /// </summary>
        [JsonIgnore]
        public ICollection<Controller> Controllers { get; }
        [JsonIgnore]
        public ICollection<Product> Products { get; }
        [JsonIgnore]
        public ICollection<Discount> Discounts { get; }
        public ICollection<Payment> Payments { get; }

        public XElement AsXml()
        {
            // A missing Brand writes brand_id 0 and an empty brand_name instead of failing.
            var element = new XElement("Location",
                new XAttribute("id", ID),
                new XAttribute("name", Name),
                new XAttribute("brand_id", Brand?.ID ?? 0),
                new XAttribute("brand_name", Brand?.Name ?? string.Empty)
            );

            return element;
        }

        public override string ToString()
        {
            return String.Format("[{0}: ID={1}, Name={2}, Identification={3}, CountryCode={4}, LanguageCode={5}, CurrencyCode={6}, GUID={7}, UTC={8}, Controllers=[{9}], Products=[{10}], Discounts=[{11}], Brand={12}]", GetType().Name, ID, Name,Identification, CountryCode, LanguageCode,CurrencyCode,GUID, UTC,Controllers.Count,Products.Count,Discounts.Count, Brand);
        }

        /// <summary>
        /// Model IDs that GetController never returns.
        /// </summary>
        static long[] excludedControllerModels = new long[] { 0, 10, 100 };
        /// <summary>
        /// Get first controller based on controller model ID. Default is 1 (Legacy360iQ).
        /// <para>if not exist, will proceed to return first controller on the list excluding models: 0, 10, 100 </para>
        /// </summary>
        public Controller GetController(long id = ControllerModel.DEFAULT_MODEL_ID)
        {
            // Excluded models are filtered out first, then the rest are ordered by model ID and
            // controller ID, so the choice is repeatable; a controller with a null Model throws
            // here.
            var orderedController = Controllers.Where(c => !excludedControllerModels.Any(cm => cm == c.Model.ID)).OrderBy(c => c.Model.ID).ThenBy(c => c.ID);
            // Example: controllers with model IDs 10, 5 and 1 leave 1 and 5. Asking for 1 returns
            // that controller, and asking for 7 falls back to the model 1 controller. If no
            // controllers remain, the result is null.
            return orderedController.FirstOrDefault(x => x.Model.ID == id) ?? orderedController.FirstOrDefault();
        }
    }
}
