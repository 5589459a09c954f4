/*
 * Turns a promotions XML document into a list of bundles, one per promotion id, each holding the
 * products sold under that promotion. The document is read two levels deep. Each child of the root
 * is an item element that carries the product attributes, and each child of an item is a promotion
 * element that carries the promotion id, version and name. The first promotion element seen for an
 * id creates its bundle through CreateNewBundle. Later entries with the same id and version add
 * their item as a product unless its PLU is already present, and entries with any other version
 * are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Products;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Dictionaries
{
    /// <summary>
    /// Defines the <see cref="PromotionBundle" />.
    /// </summary>
    public class PromotionBundle
    {
        /// <summary>
        /// Gets or sets the PromotionId.
        /// </summary>
        public string PromotionId { get; set; }

        /// <summary>
        /// Gets or sets the PromotionVersion.
        /// </summary>
        public long PromotionVersion { get; set; }

        /// <summary>
        /// Gets or sets the PromotionName.
        /// </summary>
        public string PromotionName { get; set; }

        /// <summary>
        /// Gets or sets the ProductsInPromotion.
        /// </summary>
        public List<Product> ProductsInPromotion { get; set; }

        /// <summary>
        /// The PromotionXmlIntoPromotionBundles.
        /// </summary>
        /// <param name="promotionsXml">Defines the promotionsXml<see cref="XElement"/>.</param>
        /// <returns>The <see cref="List{PromotionBundle}"/>.</returns>
        public static List<PromotionBundle> PromotionXmlIntoPromotionBundles(XElement promotionsXml)
        {
            // The result list starts empty, so a root with no children yields an empty list rather
            // than null.
            var promotionBundles = new List<PromotionBundle>();
            foreach (var item in promotionsXml.Elements())
            {
                foreach (var promotion in item.Elements())
                {
                    // Promotions without this attribute all share one id value and so merge into a
                    // single bundle.
                    var promotionId = promotion.Attribute("PromotionId")?.Value ?? string.Empty;

                    // A promotion whose version is missing or not a whole number is skipped, even
                    // when it would be the first one for its id.
                    if (long.TryParse(promotion.Attribute("PromotionVersion")?.Value ?? string.Empty, out var promotionVersion))
                    {
                        // Bundles are added only when none exists for the id, so this list holds
                        // zero or one element.
                        var bundlesAlreadyInCollection = promotionBundles.Where(x => x.PromotionId == promotionId).ToList();

                        if (bundlesAlreadyInCollection.Any())
                        {
                            // Only the version of the first bundle is accepted; e.g. after id 7 is
                            // created at version 3, entries for id 7 at version 4 are ignored.
                            if (bundlesAlreadyInCollection.FirstOrDefault().PromotionVersion == promotionVersion)
                            {
                                var itemName = item.Attribute("ItemName")?.Value ?? string.Empty;
                                var itemShortName = item.Attribute("ItemShortName")?.Value ?? string.Empty;
                                var itemLongName = item.Attribute("ItemLongName")?.Value ?? string.Empty;
                                var itemId = item.Attribute("ItemId")?.Value ?? string.Empty;
                                // An item named "Items" is never added as a product, and a PLU
                                // already in the bundle is not added twice.
                                if (bundlesAlreadyInCollection.First().ProductsInPromotion.FirstOrDefault(x => x.PLU == itemId) == null && itemName != "Items")
                                {
                                    bundlesAlreadyInCollection.First().ProductsInPromotion.Add(
                                        new Product
                                        {
                                            PLU = itemId,
                                            Name = itemName,
                                            ShortName = itemShortName,
                                            LongName = itemLongName,
                                            DisplayAs = item.Attribute("Price")?.Value ?? string.Empty
                                        });
                                }
                            }
                        }
                        else if (bundlesAlreadyInCollection.Count == 0)
                        {
                            // This is the first accepted entry for the id, so it opens the bundle,
                            // using this item as its first product.
                            promotionBundles.Add(CreateNewBundle(item, promotion, promotionId, promotionVersion));
                        }
                    }
                }
            }

            return promotionBundles;
        }

        /// <summary>
        /// The CreateNewBundle.
        /// </summary>
        /// <param name="item">Defines the item<see cref="XElement"/>.</param>
        /// <param name="promotion">Defines the promotion<see cref="XElement"/>.</param>
        /// <param name="promotionId">Defines the promotionId<see cref="string"/>.</param>
        /// <param name="promotionVersion">Defines the promotionVersion<see cref="long"/>.</param>
        /// <returns>The <see cref="PromotionBundle"/>.</returns>
        private static PromotionBundle CreateNewBundle(XElement item, XElement promotion, string promotionId, long promotionVersion)
        {
            // The promotion name comes only from the first promotion element; later entries never
            // rename the bundle.
            var promotionBundle = new PromotionBundle
            {
                PromotionId = promotionId,
                PromotionVersion = promotionVersion,
                PromotionName = promotion?.Attribute("PromotionName")?.Value ?? string.Empty,
                ProductsInPromotion = new List<Product>()
            };

            var itemName = item?.Attribute("ItemName")?.Value ?? string.Empty;
            // An "Items" row still creates the bundle, but with no products; later items for the
            // same id and version can fill it.
            if (itemName != "Items")
            {
                // Unlike the append path, this first product sets only PLU, Name and DisplayAs
                // (from the Price attribute), so ShortName and LongName stay unset.
                promotionBundle.ProductsInPromotion.Add(new Product
                {
                    PLU = item?.Attribute("ItemId")?.Value ?? string.Empty,
                    Name = itemName,
                    DisplayAs = item?.Attribute("Price")?.Value ?? string.Empty
                });
            }

            return promotionBundle;
        }
    }
}
