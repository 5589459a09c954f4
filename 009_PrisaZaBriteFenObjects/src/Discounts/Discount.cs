using System;
using System.Xml.Serialization;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.BriteFen.Objects.Discounts
{
	/// <summary>
	/// Object that represents discount
	/// Derived from <see cref="DBObject"/>
	/// </summary>
	public class Discount : DBObject
	{
		#region Constants
		
		/// <summary>
		/// Default discount name
		/// </summary>
		public const string DEFAULT_NAME = "GENERAL";

		/// <summary>
		/// Price override discount name
		/// </summary>
		public const string PRICE_OVERRIDE_NAME = "PRICE OVERRIDE";

		#endregion // Constants

		#region Getters / Setters

		/// <summary>
		/// Discount Category
		/// </summary>
		public DiscountCategory Category { get; set; }

		/// <summary>
		/// Discount Brand
		/// </summary>
		public Brand Brand { get; set; }

		/// <summary>
		/// Discount register model
		/// </summary>
		public RegisterModel RegisterModel { get; set; }

		/// <summary>
		/// Shows whether this discount applies to the whole transaction
		/// </summary>
		public bool IsTransactionDiscount { get; set; }

		/// <summary>
		/// Show that the discount is for employee meal only
		/// </summary>
		public bool IsEmployeeMeal { get; set; } = false;

		#endregion // Getters / Setters

		#region Object Overrides

		/// <summary>
		/// Returns a <see cref="string" /> that represents the current <see cref="object" />.
		/// </summary>
		/// <returns>
		/// A <see cref="string" /> that represents the current <see cref="object" />.
		/// </returns>
		public override string ToString()
		{
			// Category, Brand and RegisterModel are written through their own ToString, so nulls
			// print as empty.
			return string.Format("[{0}: ID={1}, Name={2}, DisplayAs={3}, Category={4}, IsNew={5}, IsTransactionDiscount={6}, IsEmployeeMeal={7}, Brand={8}, RegisterModel={9}]",
				GetType().Name, ID, Name, DisplayAs, Category, IsNew, IsTransactionDiscount, IsEmployeeMeal, Brand, RegisterModel);
		}

		#endregion // Object Overrides
	}
}
