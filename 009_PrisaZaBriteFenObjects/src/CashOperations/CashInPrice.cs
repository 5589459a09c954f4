/*
 * A named, prefixed money amount in a cash-in breakdown. Nested CashInPrice children can be passed
 * as trailing arguments, and prefix defaults to an empty string.
 */
namespace PrisaZa.BriteFen.Objects.CashOperations {
	public class CashInPrice : CashInItem {

		public CashInPrice(string name, decimal amount, string prefix = "", params CashInPrice[] subAmounts) : base(subAmounts) {
			this.Name = name;
			this.Amount = amount;
			this.Prefix = prefix;
		}

		public CashInPrice() { }

		public string Name { get; set; }

		public decimal Amount { get; set; }

		public string Prefix { get; set; }
	}
}
