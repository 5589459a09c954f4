using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Products;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    /// <summary>
    /// A model used for connecting promotionId, promotionVersion with promotionName and list of products in that promotion.
    /// </summary>
    public class PromotionBundle
    {
        /// <summary>
        /// promotionid
        /// </summary>
        public string PromotionId { get; set; }

        /// <summary>
        /// promotionversion
        /// </summary>
        public long PromotionVersion { get; set; }

        /// <summary>
        /// promotionname
        /// </summary>
        public string PromotionName { get; set; }

        /// <summary>
        /// products in promotion
        /// </summary>
        public List<Product> ProductsInPromotion { get; set; }

        /// <summary>
        /// Takes XElement and extracts data from the same in order to assign it to a new model.
        /// </summary>
        /// <param name="promotionsXml">xml element that should have promotion bundles data</param>
        /// <returns>list of promotion bundles</returns>
        public static List<PromotionBundle> PromotionXmlIntoPromotionBundles(XElement promotionsXml)
        {
            var toReturn = new List<PromotionBundle>();

            // Each child is a promotion item, and its own children are the promotions it belongs
            // to.
            foreach (var item in promotionsXml.Elements())
            {
                foreach (var promotion in item.Elements())
                {
                    var promotionId = promotion?.Attribute("PromotionId")?.Value ?? string.Empty;
                    // A promotion without a numeric version is skipped entirely.
                    if (long.TryParse(promotion?.Attribute("PromotionVersion")?.Value ?? string.Empty, out long promotionVersion))
                    {
                        var list = toReturn.Where(x => x.PromotionId == promotionId).ToList();
                        // Only the first bundle for an ID is used. Later items are added only when
                        // their version equals that bundle's version.
                        if (list.Any())
                        {
                            // we are expecting only one record for this promotion, but ... some clients have removed promotions
                            // therefore just makes sure that they are all in the list and true version is added...
                            if (list.FirstOrDefault().PromotionVersion == promotionVersion)
                            {
                                // all data for adding new product
                                var itemName = item?.Attribute("ItemName")?.Value ?? string.Empty;
                                var itemShortName = item?.Attribute("ItemShortName")?.Value ?? string.Empty;
                                var itemLongName = item?.Attribute("ItemLongName")?.Value ?? string.Empty;
                                var itemId = item?.Attribute("ItemId")?.Value ?? string.Empty;

                                // A PLU is added once per bundle. The placeholder item named
                                // "Items" is never added as a product.
                                if (list.First().ProductsInPromotion.FirstOrDefault(x => x.PLU == itemId) == null &&
                                    itemName != "Items")
                                {
                                    // add only older version if didnt exist before
                                    list.First().ProductsInPromotion.Add(new Product
                                    {
                                        PLU = itemId,
                                        Name = itemName,
                                        ShortName = itemShortName,
                                        LongName = itemLongName,
                                        DisplayAs = item?.Attribute("Price")?.Value ?? string.Empty
                                    });
                                }
                            }
                        }
                        else if (list.Count == 0)
                        {
                            // create new record
                            toReturn.Add(CreateNewBundle(item, promotion, promotionId, promotionVersion));
                        }
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Creates new record for repository with start options.
        /// </summary>
        /// <param name="item">promotion item element</param>
        /// <param name="promotion">promotion element</param>
        /// <param name="promotionId">promotion id</param>
        /// <param name="promotionVersion">promotion version</param>
        /// <returns>new promotion bundle instance</returns>
        public static PromotionBundle CreateNewBundle(XElement item, XElement promotion, string promotionId, long promotionVersion)
        {
            var itemName = item?.Attribute("ItemName")?.Value ?? string.Empty;

            var toReturn = new PromotionBundle
            {
                PromotionId = promotionId,
                PromotionVersion = promotionVersion,
                PromotionName = promotion?.Attribute("PromotionName")?.Value ?? string.Empty,
                ProductsInPromotion = new List<Product>()
            };

            // The bundle is still created for an "Items" placeholder, just without a product.
            if (itemName != "Items")
            {
                toReturn.ProductsInPromotion.Add(new Product
                {
                    PLU = item?.Attribute("ItemId")?.Value ?? string.Empty,
                    Name = itemName,
                    DisplayAs = item?.Attribute("Price")?.Value ?? string.Empty
                });
            }

            return toReturn;
        }
    }
}
