/*
 * Pairs an item name with a fractional quantity for a cash-in's inventory. The parameterless
 * constructor leaves both unset.
 */
namespace PrisaZa.BriteFen.Objects.CashOperations {
	public class InventoryItem {
		public InventoryItem(string itemName, double quantity) {
			this.ItemName = itemName;
			this.Quantity = quantity;
		}

		public InventoryItem() { }

		public string ItemName { get; set; }

		public double Quantity { get; set; }
	}
}
