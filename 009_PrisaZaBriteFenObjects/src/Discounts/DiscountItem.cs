using System;
using System.Xml.Serialization;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Objects.Discounts
{
	/// <summary>
	/// Object that represents discount item
	/// 
	/// Can be used:
	///		As transaction discount item
	///		As product discount item
	/// </summary>
	public class DiscountItem : DBObject, ICloneable<DiscountItem>
	{
		#region Getters / Setters

		/// <summary>
		/// Name of discount
		/// </summary>
		public override string Name => Discount.Name;

		/// <summary>
		/// Reference to the transaction this discount is associated with.
		/// </summary>
		public Transaction Transaction { get; set; }

		/// <summary>
		/// Order inside of collection
		/// </summary>
		public int Order { get; set; }

		/// <summary>
		/// Discount
		/// </summary>
		public Discount Discount { get; set; }

		/// <summary>
		/// Amount of discount
		/// </summary>
		public decimal Amount { get; set; }
		
		/// <summary>
		/// Quantity
		/// </summary>
		public decimal Quantity { get; set; }

		/// <summary>
		/// Parent item, null if directly added to transaction
		/// </summary>
		public ProductItem Parent { get; set; }
		
		/// <summary>
		/// Does the discount contain this flag and did the discounted item got corrected during void transaction operation
		/// </summary>
		public bool IsCorrected { get; set; }

		#endregion // Getters / Setters

		#region IClone

		/// <summary>
		/// Returns a clone instance of this object, which can then be used for the transaction's 'correct' feature
		/// </summary>
		public DiscountItem Clone(Transaction transaction)
		{
			// The copy shares Parent and Discount references with the original; only the
			// transaction is replaced. Name and DisplayAs must be non-null since string.Copy
			// throws on null.
			return new DiscountItem()
			{
				ID = this.ID
				, Name = string.Copy(this.Name)
				, DisplayAs = string.Copy(this.DisplayAs)
				, Parent = this.Parent
				, IsNew = this.IsNew
				, Order = this.Order
				, Amount = this.Amount
				, Quantity = this.Quantity
				, Discount = this.Discount
				, IsCorrected = this.IsCorrected
				, Transaction = transaction
			};
		}

		/// <summary>
		/// Performs a clone operation and inversely multiplies the clone's attributes where applicable (applies when method is used for creating a 'Corrective Transaction'
		/// </summary>
		public DiscountItem CloneNegative(Transaction transaction)
		{
			// Only Amount is negated, so the corrective entry cancels the original amount while
			// Quantity keeps its sign, e.g. 2.50 becomes -2.50.
			return new DiscountItem()
			{
				ID = this.ID
				, Name = string.Copy(this.Name)
				, DisplayAs = string.Copy(this.DisplayAs)
				, Parent = this.Parent
				, IsNew = this.IsNew
				, Order = this.Order
				, Amount = -1m * this.Amount
				, Quantity = this.Quantity
				, Discount = this.Discount
				, IsCorrected = this.IsCorrected
				, Transaction = transaction
			};
		}
		#endregion IClone

		#region Object Overrides

		/// <summary>
		/// Returns a <see cref="string" /> that represents the current <see cref="object" />.
		/// </summary>
		/// <returns>
		/// A <see cref="string" /> that represents the current <see cref="object" />.
		/// </returns>
		public override string ToString()
		{
			return string.Format("[{0}: Amount={1}, Quantity={2}, Order={3}, Discount={4}]",
				GetType().Name, Amount, Quantity, Order, Discount);
		}

		#endregion // Object Overrides
	}
}
