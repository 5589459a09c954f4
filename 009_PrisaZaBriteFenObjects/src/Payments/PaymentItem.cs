/*
 * A payment line within a transaction, naming its Payment and storing amount, change, tip, order
 * and a corrected flag. Clone copies it onto a given transaction. CloneNegative does the same with
 * amount and change sign-flipped, and for cash payments it folds the change into the amount.
 */
using System;
using System.Xml.Serialization;
using PrisaZa.BriteFen.Objects.Transactions;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Payments
{
    public class PaymentItem : DBObject, ICloneable<PaymentItem>
    {
        /// <summary>
        /// Reads through to Payment, so a null Payment makes Name and both clone methods throw.
        /// </summary>
        public override string Name
        {
            get { return Payment.Name; }
        }

        public Transaction Transaction { get; set; }

        public int Order { get; set; }

        public Payment Payment { get; set; }

        public decimal Amount { get; set; }

        public decimal Change { get; set; }

        public decimal Tip { get; set; }

        public bool IsCorrected { get; set; }

        /// <summary>
        /// Payment is shared by reference rather than copied, and the given transaction replaces
        /// the original owner.
        /// </summary>
        public PaymentItem Clone(Transaction transaction)
        {
            var paymentItem = new PaymentItem
            {
                ID = ID,
                Name = string.Copy(Name),
                DisplayAs = string.Copy(DisplayAs),
                IsNew = IsNew,
                Order = Order,
                Amount = Amount,
                Change = Change,
                Payment = Payment,
                Transaction = transaction,
                Tip = Tip,
                IsCorrected = IsCorrected
            };

            return paymentItem;
        }

        /// <summary>
        /// Flips signs by multiplying with minus one rather than taking the absolute value, so an
        /// item already at Amount -20 gives +20. Tip is copied unchanged.
        /// </summary>
        public PaymentItem CloneNegative(Transaction transaction)
        {
            var paymentItem = new PaymentItem
            {
                ID = ID,
                Name = string.Copy(Name),
                DisplayAs = string.Copy(DisplayAs),
                IsNew = IsNew,
                Order = Order,
                Amount = decimal.MinusOne * Amount,
                Change = decimal.MinusOne * Change,
                Payment = Payment,
                Transaction = transaction,
                Tip = Tip,
                IsCorrected = IsCorrected
            };

            // Payment.Category must be non-null here, or this throws. Example for a cash item with
            // Amount 20 and Change 5: the copy starts at -20 and -5, then Amount becomes -20 -
            // (-5) = -15 and Change becomes 0, so only the net 15 kept is reversed.
            if (Payment.Category.IsCash && Change != decimal.Zero)
            {
                paymentItem.Amount -= paymentItem.Change;
                paymentItem.Change = decimal.Zero;
            }

            return paymentItem;
        }

        public override string ToString()
        {
            return $"[{GetType().Name}: Amount={Amount}, Change={Change}, Payment={Payment}, Order={Order}]";
        }
    }
}
