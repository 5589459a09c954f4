/*
 * One payment line of a cash operation: it points at a Payment, takes its Name from it, and stores
 * amount, change, tip and order. The object Clone copies the item without its CashOperation link,
 * and Clone(CashOperation) adds that link to the copy.
 */
using System;
using System.Xml.Serialization;
using PrisaZa.BriteFen.Objects.CashOperations;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Payments
{
    public class CashOperationPaymentItem : DBObject, ICloneable
    {
        /// <summary>
        /// Reads through to Payment, so a null Payment makes Name throw.
        /// </summary>
        public override string Name
        {
            get { return Payment.Name; }
        }

        public CashOperation CashOperation { get; set; }

        public int Order { get; set; }

        public Payment Payment { get; set; }

        public decimal Amount { get; set; }

        public decimal Change { get; set; }

        public decimal Tip { get; set; }

        public override string ToString()
        {
            return $"[{GetType().Name}: Amount={Amount}, Change={Change}, Payment={Payment}, Order={Order}]";
        }

        /// <summary>
        /// Builds the copy with the object Clone first and only then attaches the given cash
        /// operation, so the copy differs from this item only in its owner.
        /// </summary>
        public CashOperationPaymentItem Clone(CashOperation cashOperation)
        {
            var cashOperationPaymentItemClone = (CashOperationPaymentItem)Clone();
            cashOperationPaymentItemClone.CashOperation = cashOperation;

            return cashOperationPaymentItemClone;
        }

        /// <summary>
        /// Payment is shared by reference, not copied, and CashOperation is left null; string.Copy
        /// throws if Name or DisplayAs is null.
        /// </summary>
        public object Clone()
        {
            var cashOperationPaymentItem = new CashOperationPaymentItem
            {
                ID = ID,
                Name = string.Copy(Name),
                DisplayAs = string.Copy(DisplayAs),
                IsNew = IsNew,
                Order = Order,
                Amount = Amount,
                Change = Change,
                Payment = Payment,
                Tip = Tip
            };

            return cashOperationPaymentItem;
        }
    }
}
