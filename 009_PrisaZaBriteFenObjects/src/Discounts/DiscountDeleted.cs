using System;
using System.Xml.Serialization;

namespace PrisaZa.BriteFen.Objects.Discounts
{
	/// <summary>
	/// Object that represents discount being deleted
	/// </summary>
	public class DiscountDeleted
	{		
		/// <summary>
		/// Date and time of change
		/// </summary>
		public DateTime ChangeDateTime { get; set; }

		/// <summary>
		/// Order in this group
		/// </summary>
		public int Order { get; set; }

		/// <summary>
		/// Discount being deleted
		/// </summary>
		public DiscountItem DiscountItem { get; set; }

		#region Object Overrides

		/// <summary>
		/// Returns a <see cref="string" /> that represents the current <see cref="object" />.
		/// </summary>
		/// <returns>
		/// A <see cref="string" /> that represents the current <see cref="object" />.
		/// </returns>
		public override string ToString()
		{
			// DiscountItem must be set; a null one throws NullReferenceException here.
			return string.Format("[{0}: ({1}) Item={2}, ChangeDateTime={3}]", GetType().Name, Order, DiscountItem.Name, ChangeDateTime);
		}

		#endregion // Object Overrides
	}
}
