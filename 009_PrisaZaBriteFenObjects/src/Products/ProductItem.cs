/*
 * One product line of a transaction that can hold child product lines and discount lines, each
 * pointing back through Parent. Name comes from Product, and DisplayAs comes from either Product
 * or CustomDisplayAs, chosen by a flag fixed at construction. Four clone methods copy the item
 * under a given transaction: two keep signs, and two force Amount and Quantity negative. The
 * overloads that take dictionaries reuse cached copies of children instead of cloning them. Every
 * clone rebuilds the child and discount trees recursively and links each copied child to the new
 * item through Parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Products.Enums;
using PrisaZa.BriteFen.Objects.Transactions;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Products
{
    public class ProductItem : DBObject, ICloneable<ProductItem>
    {
        /// <summary>
        /// Set only by the one-argument constructor; the parameterless one leaves it false, so
        /// DisplayAs then comes from Product.
        /// </summary>
        readonly bool _customDisplayAs;

        public ProductItem(bool customDisplayAs)
        {
            _customDisplayAs = customDisplayAs;
            Products = new Collection<ProductItem>();
            Discounts = new Collection<DiscountItem>();
        }

        /// <summary>
        /// The clone methods use this constructor, so a clone always takes DisplayAs from Product,
        /// and CustomDisplayAs is not carried over.
        /// </summary>
        public ProductItem()
        {
            Products = new Collection<ProductItem>();
            Discounts = new Collection<DiscountItem>();
        }

        /// <summary>
        /// Reads through to Product, so a null Product makes Name, the clone methods and ToString
        /// throw.
        /// </summary>
        public override string Name
        {
            get { return Product.Name; }
        }

        public override string DisplayAs
        {
            get
            {
                // Because the flag cannot change after construction, an item built with false
                // never shows CustomDisplayAs, even when that property is set.
                if (!_customDisplayAs)
                {
                    return Product.DisplayAs;
                }
                else
                {
                    return CustomDisplayAs;
                }
            }
        }

        public string CustomDisplayAs { get; set; }

        public Transaction Transaction { get; set; }

        public int Order { get; set; }

        public int GroupOrder { get; set; }

        public Product Product { get; set; }

        public decimal Amount { get; set; }

        public decimal Price { get; set; }

        public decimal Quantity { get; set; }

        /// <summary>
        /// Starts as CanceledOrVoided unless a caller sets it.
        /// </summary>
        public CorrectionType CorrectionType { get; set; } = CorrectionType.CanceledOrVoided;

        public decimal TaxValue { get; set; }

        public bool IsPriceOverride { get; set; }

        public bool IsManualProduct { get; set; }

        public bool IsService { get; set; }

        public long ReferenceId { get; set; }

        /// <summary>
        /// With IsPriceOverride set, this is how far Amount differs from Quantity times Price. For
        /// example, Quantity 2, Price 3.50 and Amount 6.00 give 6.00 - 7.00 = -1.00. Without the
        /// flag it is zero.
        /// </summary>
        public decimal PriceOverride
        {
            get { return IsPriceOverride ? Amount - (Quantity * Price) : decimal.Zero; }
        }

        /// <summary>
        /// Products and Discounts are get-only and created in both constructors, so they are never
        /// null.
        /// </summary>
        public ICollection<ProductItem> Products { get; }

        public ICollection<DiscountItem> Discounts { get; }

        /// <summary>
        /// The clone methods set Parent only on child copies; the top-level copy they return has
        /// Parent null.
        /// </summary>
        public ProductItem Parent { get; set; }

        public bool IsCorrected { get; set; }

        public bool IsAddedByVoidMethod { get; set; }

        /// <summary>
        /// Copies the scalar fields and shares Product by reference. ReferenceId, IsManualProduct,
        /// IsService, IsAddedByVoidMethod, CustomDisplayAs and Parent are not copied, so they take
        /// default values on the copy.
        /// </summary>
        public ProductItem Clone(Transaction transaction)
        {
            var productItem = new ProductItem
            {
                ID = ID,
                Name = string.Copy(Name),
                DisplayAs = string.Copy(DisplayAs),
                IsNew = IsNew,
                Order = Order,
                GroupOrder = GroupOrder,
                Amount = Amount,
                Price = Price,
                Quantity = Quantity,
                IsPriceOverride = IsPriceOverride,
                Product = Product,
                Transaction = transaction,
                CorrectionType = CorrectionType,
                TaxValue = TaxValue,
                IsCorrected = IsCorrected
            };

            if (Products.Any())
            {
                foreach (var productItemChild in Products)
                {
                    // Recurses with the same transaction, so the whole subtree is copied depth
                    // first.
                    var productItemChildClone = productItemChild.Clone(transaction);

                    // A child copy comes back with no Parent, so it is linked to the new item
                    // here.
                    productItemChildClone.Parent = productItem;

                    productItem.Products.Add(productItemChildClone);
                }
            }

            if (Discounts.Any())
            {
                foreach (var discountItemChild in Discounts)
                {
                    // Each discount is cloned through DiscountItem.Clone with the same transaction
                    // and then linked to the new item.
                    var discountItemChildClone = discountItemChild.Clone(transaction);

                    discountItemChildClone.Parent = productItem;

                    productItem.Discounts.Add(discountItemChildClone);
                }
            }

            return productItem;
        }

        /// <summary>
        /// Looks each child up in the caches before cloning it. A cached copy is reused as it is,
        /// but its Parent is overwritten with the new item. This method never adds to either
        /// dictionary, so the caches hold only what the caller put in.
        /// </summary>
        public ProductItem Clone(Transaction transaction, Dictionary<ProductItem, ProductItem> productCache, Dictionary<DiscountItem, DiscountItem> discountCache)
        {
            var productItem = new ProductItem
            {
                ID = ID,
                Name = string.Copy(Name),
                DisplayAs = string.Copy(DisplayAs),
                IsNew = IsNew,
                Order = Order,
                GroupOrder = GroupOrder,
                Amount = Amount,
                Price = Price,
                Quantity = Quantity,
                IsPriceOverride = IsPriceOverride,
                Product = Product,
                Transaction = transaction,
                CorrectionType = CorrectionType,
                TaxValue = TaxValue,
                IsCorrected = IsCorrected
            };

            if (Products.Any())
            {
                foreach (var productItemChild in Products)
                {
                    ProductItem productItemChildClone;
                    if (productCache.ContainsKey(productItemChild))
                    {
                        // A hit returns the same object, so if that copy is also a child
                        // elsewhere, its Parent points at whichever item linked it last.
                        productItemChildClone = productCache[productItemChild];
                    }
                    else
                    {
                        // A miss recurses with the same caches, so deeper children are looked up
                        // too.
                        productItemChildClone = productItemChild.Clone(transaction, productCache, discountCache);
                    }

                    productItemChildClone.Parent = productItem;

                    productItem.Products.Add(productItemChildClone);
                }
            }

            if (Discounts.Any())
            {
                foreach (var discountItemChild in Discounts)
                {
                    DiscountItem discountItemChildClone;
                    if (discountCache.ContainsKey(discountItemChild))
                    {
                        discountItemChildClone = discountCache[discountItemChild];
                    }
                    else
                    {
                        // On a miss the discount is cloned without the caches, because
                        // DiscountItem.Clone takes only the transaction.
                        discountItemChildClone = discountItemChild.Clone(transaction);
                    }

                    discountItemChildClone.Parent = productItem;

                    productItem.Discounts.Add(discountItemChildClone);
                }
            }

            return productItem;
        }

        /// <summary>
        /// Forces Amount and Quantity negative through Math.Abs, so a line that is already negative
        /// stays negative instead of flipping back: Amount 4.50 and Amount -4.50 both give -4.50.
        /// Price and TaxValue keep their sign, and the same fields as in Clone are left out.
        /// </summary>
        public ProductItem CloneNegative(Transaction transaction)
        {
            var productItem = new ProductItem
            {
                ID = ID,
                Name = string.Copy(Name),
                DisplayAs = string.Copy(DisplayAs),
                IsNew = IsNew,
                Order = Order,
                GroupOrder = GroupOrder,
                Amount = decimal.MinusOne * Math.Abs(Amount),
                Price = Price,
                Quantity = decimal.MinusOne * Math.Abs(Quantity),
                IsPriceOverride = IsPriceOverride,
                Product = Product,
                Transaction = transaction,
                CorrectionType = CorrectionType,
                TaxValue = TaxValue,
                IsCorrected = IsCorrected
            };

            if (Products.Any())
            {
                foreach (var productItemChild in Products)
                {
                    // Children are negated by the same rule; discounts go through
                    // DiscountItem.CloneNegative.
                    var productItemChildClone = productItemChild.CloneNegative(transaction);

                    productItemChildClone.Parent = productItem;

                    productItem.Products.Add(productItemChildClone);
                }
            }

            if (Discounts.Any())
            {
                foreach (var discountItemChild in Discounts)
                {
                    var discountItemChildClone = discountItemChild.CloneNegative(transaction);

                    discountItemChildClone.Parent = productItem;

                    productItem.Discounts.Add(discountItemChildClone);
                }
            }

            return productItem;
        }

        /// <summary>
        /// Works like the cache overload of Clone, but a miss goes to the negating clones. A cached
        /// copy is used as found, so it is not negated here.
        /// </summary>
        public ProductItem CloneNegative(Transaction transaction, Dictionary<ProductItem, ProductItem> productCache,
            Dictionary<DiscountItem, DiscountItem> discountCache)
        {
            var productItem = new ProductItem
            {
                ID = ID,
                Name = string.Copy(Name),
                DisplayAs = string.Copy(DisplayAs),
                IsNew = IsNew,
                Order = Order,
                GroupOrder = GroupOrder,
                Amount = decimal.MinusOne * Math.Abs(Amount),
                Price = Price,
                Quantity = decimal.MinusOne * Math.Abs(Quantity),
                IsPriceOverride = IsPriceOverride,
                Product = Product,
                Transaction = transaction,
                CorrectionType = CorrectionType,
                TaxValue = TaxValue,
                IsCorrected = IsCorrected
            };

            if (Products.Any())
            {
                foreach (var productItemChild in Products)
                {
                    ProductItem productItemChildClone;
                    if (productCache.ContainsKey(productItemChild))
                    {
                        productItemChildClone = productCache[productItemChild];
                    }
                    else
                    {
                        // Recursing with the same caches means that a cached descendant deeper
                        // down is also taken as it stands.
                        productItemChildClone = productItemChild.CloneNegative(transaction, productCache, discountCache);
                    }

                    productItemChildClone.Parent = productItem;

                    productItem.Products.Add(productItemChildClone);
                }
            }

            if (Discounts.Any())
            {
                foreach (var discountItemChild in Discounts)
                {
                    DiscountItem discountItemChildClone;
                    if (discountCache.ContainsKey(discountItemChild))
                    {
                        discountItemChildClone = discountCache[discountItemChild];
                    }
                    else
                    {
                        discountItemChildClone = discountItemChild.CloneNegative(transaction);
                    }

                    discountItemChildClone.Parent = productItem;

                    productItem.Discounts.Add(discountItemChildClone);
                }
            }

            return productItem;
        }

        /// <summary>
        /// Reads Name and so Product.Name, so it throws when Product is null; Products and
        /// Discounts appear only as counts.
        /// </summary>
        public override string ToString()
        {
            return
                $"[{GetType().Name}: ID={ID}, Amount={Amount}, Price={Price}, Quantity={Quantity}, Name={Name}, IsPriceOverride={IsPriceOverride}, PriceOverride={PriceOverride}, Order={Order}, Product={Product}, Products={Products.Count}, Discounts={Discounts.Count}]";
        }
    }
}
