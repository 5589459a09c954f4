/*
 * Base of the recorded product changes, holding when a change happened, its position in a
 * sequence, and the items before and after it.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Products
{
    /// <summary>
    /// The Base class for Product Change
    /// </summary>
    public abstract class ProductChange
    {
        public DateTime ChangeDateTime { get; set; }
        public int Order { get; set; }
        public ProductItem From { get; set; }
        public ProductItem To { get; set; }

        protected ProductChange()
        {

        }

        public override string ToString()
        {
            // Reads From.Name and To.Name, so both items must be set before calling this.
            return $"[{this.GetType().Name}: ({this.Order}) From={From.Name}, To={To.Name}, ChangeDateTime={ChangeDateTime}]";
        }
    }
}
