/*
 * Names the payment-covered action. XML and string output come from TransactionAction.
 */
namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionPaymentCoveredAction : TransactionAction
    {
        public override string Name
        {
            get { return "PAYMENT COVERED"; }
        }
    }
}
