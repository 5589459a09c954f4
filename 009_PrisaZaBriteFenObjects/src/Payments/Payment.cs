/*
 * A payment type with a category; DEFAULT_NAME holds the constant text "UNDEFINED".
 */
namespace PrisaZa.BriteFen.Objects.Payments
{
    public class Payment : DBObject
    {
        public const string DEFAULT_NAME = "UNDEFINED";

        public PaymentCategory Category { get; set; }

        public override string ToString()
        {
            return $"[{GetType().Name}: ID={ID}, Name={Name}, Category={Category}, IsNew={IsNew}]";
        }
    }
}
