/*
 * A payment category flagged as cash or credit card; the flags are separate booleans, so a
 * category may set either, both or neither.
 */
namespace PrisaZa.BriteFen.Objects.Payments
{
    public class PaymentCategory : DBObject
    {
        public const string DEFAULT_NAME = "UNDEFINED";

        public bool IsCash { get; set; }

        public bool IsCreditCard { get; set; }

        public override string ToString()
        {
            return
                $"[{GetType().Name}: ID={ID}, Name={Name}, IsCash={IsCash}, IsCreditCard={IsCreditCard}, IsNew={IsNew}]";
        }
    }
}
