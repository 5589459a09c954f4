using System;

namespace PrisaZa.BriteFen.Objects.Discounts
{
	/// <summary>
	/// Object that represents discount category
	/// Derived from <see cref="DBObject"/>
	/// </summary>
	public class DiscountCategory : DBObject
	{
		#region Constants

		/// <summary>
		/// Default category name
		/// </summary>
		public const string DEFAULT_NAME = "GENERAL";

		/// <summary>
		/// Price override category name
		/// </summary>
		public const string PRICE_OVERRIDE_NAME = "PRICE OVERRIDE";

		#endregion // Constants

		#region Object Overrides

		/// <summary>
		/// Returns a <see cref="string" /> that represents the current <see cref="object" />.
		/// </summary>
		/// <returns>
		/// A <see cref="string" /> that represents the current <see cref="object" />.
		/// </returns>
		public override string ToString()
		{
			// Name and ID come from the DBObject base.
			return string.Format("[{0}: ID={1}, Name={2}, IsNew={3}]", GetType().Name, ID, Name, IsNew);
		}

		#endregion // Object Overrides
	}
}
