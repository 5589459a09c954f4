/*
 * Base node of a cash-in breakdown tree, where each item keeps its children in SubAmounts.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.BriteFen.Objects.CashOperations {
	public class CashInItem {
		public List<CashInItem> SubAmounts { get; protected set; }
		
		public CashInItem() {
			this.SubAmounts = new List<CashInItem>();
		}

		/// <summary>
		/// A null sequence keeps the empty list from the parameterless constructor. Otherwise the
		/// items are copied into a new list.
		/// </summary>
		public CashInItem(IEnumerable<CashInItem> subAmounts) : this() {
			if (subAmounts != null) {
				this.SubAmounts = subAmounts.ToList();
			}
		}
	}
}
