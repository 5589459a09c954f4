/*
 * Names the payment-added action. XML and string output come from TransactionAction.
 */
namespace PrisaZa.BriteFen.Objects.Actions
{
    public class TransactionPaymentAddedAction : TransactionAction
    {
        public override string Name
        {
            get { return "PAYMENT ADDED"; }
        }
    }
}
