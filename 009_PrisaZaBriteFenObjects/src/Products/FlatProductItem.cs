using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace PrisaZa.BriteFen.Objects.Products
{
    /// <summary>
    /// Represents a FlatProductItem to be used in Reports.
    /// </summary>
    [KnownType(typeof(FlatProductItem))]
    public class FlatProductItem
    {
        /// <summary>
        /// Product Name.
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// The name as displayed on a Monitor or Keypad.
        /// </summary>
        public string DisplayAs { get; set; }

        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <value>
        /// The quantity.
        /// </value>
        public decimal Quantity { get; set; } = 1;

        /// <summary>
        /// Product PLU.
        /// </summary>
        public string PLU { get; set; }

        /// <summary>
        /// Product Price.
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// If Product is a Meal or part of a PreSet
        /// </summary>
        public bool IsMealSet { get; set; }

        /// <summary>
        /// Products that must be ordered in order to make this product available.
        /// </summary>
        public bool IsQualifier { get; set; }

        /// <summary>
        /// Product Category.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Product Sub Category.
        /// </summary>
        public string SubCategory { get; set; }

        /// <summary>
        /// Order within the Product List.
        /// </summary>
        public int GroupOrder { get; set; }

        /// <summary>
        /// Order within the Order List.
        /// </summary>
        public int GroupID { get; set; }

        /// <summary>
        /// Products is set up here, so a component list always exists, though it may be empty.
        /// </summary>
        public FlatProductItem()
        {
            Products = new Collection<FlatProductItem>();
        }

        /// <summary>
        /// Chains to the default constructor first so Products is never null.
        /// </summary>
        public FlatProductItem(ProductItem productItem) : this()
        {
            // Throws NullReferenceException if Product, its SubCategory or that subcategory's
            // Category is null, because Category comes from SubCategory.
            Category = productItem.Product.Category.Name;
            DisplayAs = productItem.DisplayAs;
            // Also throws if SubCategory is null; the Category line above fails first in that
            // case.
            SubCategory = productItem.Product.SubCategory.Name;
            PLU = productItem.Product.PLU;
            Price = productItem.Price;
            Quantity = productItem.Quantity;
            Name = productItem.Name;
            // GroupID is not copied and stays 0; Products stays empty and components are not
            // copied.
            GroupOrder = productItem.GroupOrder;
            IsMealSet = productItem.Product.IsMealSet;
            IsQualifier = productItem.Product.IsQualifier;
        }

        /// <summary>
        /// If Product is a Meal or part of a PreSet these are the Component Products.
        /// </summary>
        public ICollection<FlatProductItem> Products { get; }

        #region Overrides

        public override string ToString()
        {
            // Products shows only as a count, not the nested items.
            return
                $"[{GetType().Name}: Name={Name}, DisplayAs={DisplayAs}, Quantity={Quantity}, PLU={PLU}, Price={Price}, Category={Category}, SubCategory={SubCategory}, IsMealSet={IsMealSet}, IsQualifier={IsQualifier}, GroupID={GroupID}, GroupOrder={GroupOrder}, Products=[{Products.Count}]]";
        }

        #endregion
    }
}
