/*
 * A named decimal amount, used as an entry line in cash-in and cash-out records.
 */
namespace PrisaZa.BriteFen.Objects.CashOperations
{
    public class EntryItem
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }

        public EntryItem(string name, decimal amount)
        {
            Name = name;
            Amount = amount;
        }
    }
}
