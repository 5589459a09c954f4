/*
 * Records a removed product item with when it was removed and its order; ToString reads Item.Name,
 * so Item must be set.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Products
{
    public class ProductDeleted
    {
        public DateTime ChangeDateTime { get; set; }
        public int Order { get; set; }
        public ProductItem Item { get; set; }
        public override string ToString()
        {
            return $"[{this.GetType().Name}: ({this.Order}) Item={Item.Name}, ChangeDateTime={ChangeDateTime}]";
        }
    }
}
