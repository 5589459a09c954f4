/*
 * Transaction subtype that carries a transaction's header fields and leaves its item collections
 * null unless asked for them. The parameterless constructor nulls every collection. The other two
 * constructors chain to it, then either set the ID and business keys or copy the header fields of
 * an existing transaction. Payments and tables can then be added one at a time, with each
 * collection created on first use.
 */
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Tables;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PrisaZa.BriteFen.Objects.Transactions
{
    public class TransactionAddendum : Transaction
    {
        /// <summary>
        /// This runs after the base constructor, so whatever base() assigned to these collections
        /// is replaced with null.
        /// </summary>
        public TransactionAddendum() : base()
        {
            Products = null;
            Payments = null;
            Taxes = null;
            Discounts = null;
            Actions = null;
            DeletedProducts = null;
            DeletedDiscounts = null;
            DeletedPayments = null;
            ProductUpgrades = null;
            MealChanges = null;
            MealIngredientChanges = null;
            ProductPropertyChanges = null;
            InformationLines = null;
            Tables = null;
        }

        /// <summary>
        /// Minimal addendum identified by transaction ID and by business day and time keys; every
        /// other field keeps its default.
        /// </summary>
        public TransactionAddendum(long transactionId, int businessDayKey, short businessTimeKey) : this()
        {
            ID = transactionId;
            BusinessDayKey = businessDayKey;
            BusinessTimeKey = businessTimeKey;
        }

        public TransactionAddendum(Transaction transaction, bool setObjects = false) : this()
        {
            ID = transaction.ID;
            OriginalID = transaction.OriginalID;
            Parent = transaction.Parent;
            Manager = transaction.Manager;
            Status = transaction.Status;
            Type = transaction.Type;
            BusinessDate = transaction.BusinessDate;
            TransactionDate = transaction.TransactionDate;
            VideoDateTime = transaction.VideoDateTime;
            Net = transaction.Net;
            Gross = transaction.Gross;
            RawData = transaction.RawData;
            Receipt = transaction.Receipt;
            Order = transaction.Order;
            Checksum = transaction.Checksum;
            UniqueKey = transaction.UniqueKey;
            BusinessDayKey = transaction.BusinessDayKey;
            BusinessTimeKey = transaction.BusinessTimeKey;
            BusinessTimeExtKey = transaction.BusinessTimeExtKey;
            Table = transaction.Table;
            Location = transaction.Location;
            Register = transaction.Register;
            Employee = transaction.Employee;
            Number = transaction.Number;
            Split = transaction.Split;
            ReopensCount = transaction.ReopensCount;

            // Without setObjects, the collections stay null from this(); with it, they take the
            // values the source transaction's collection properties return.
            if (setObjects)
            {
                Products = transaction.Products;
                Payments = transaction.Payments;
                Taxes = transaction.Taxes;
                Discounts = transaction.Discounts;
                Actions = transaction.Actions;
                DeletedProducts = transaction.DeletedProducts;
                DeletedDiscounts = transaction.DeletedDiscounts;
                DeletedPayments = transaction.DeletedPayments;
                ProductUpgrades = transaction.ProductUpgrades;
                MealChanges = transaction.MealChanges;
                MealIngredientChanges = transaction.MealIngredientChanges;
                ProductPropertyChanges = transaction.ProductPropertyChanges;
                InformationLines = transaction.InformationLines;
                Tables = transaction.Tables;
            }
        }

        /// <summary>
        /// Adds a transaction payment to the list of transaction payments.
        /// </summary>
        public void AddTransactionPaymentsOverwrite(PaymentItem paymentItem)
        {
            // Payments is created here on first use because the constructors leave it null; unlike
            // the list overload, this one leaves paymentItem.Transaction unchanged.
            if (Payments == null)
            {
                Payments = new Collection<PaymentItem>();
            }
            Payments.Add(paymentItem);
        }

        /// <summary>
        /// Adds a transaction payment to the list of transaction payments.
        /// </summary>
        public void AddTransactionPaymentsOverwrite(ICollection<PaymentItem> paymentItems)
        {
            // New items are appended to any already present; nothing is removed, and a null
            // paymentItems throws in the loop.
            if (Payments == null)
            {
                Payments = new Collection<PaymentItem>();
            }
            foreach (var payment in paymentItems)
            {
                // Each payment is pointed back at this addendum before it is added.
                payment.Transaction = this;
                Payments.Add(payment);
            }
        }

        public void ClearPayments()
        {
            // Empties the collection and then drops it, so the next add starts a fresh one; when
            // Payments is already null, nothing happens.
            if (Payments != null)
            {
                Payments.Clear();
                Payments = null;
            }
        }

        /// <summary>
        /// Adds a table to the list of transaction tables.
        /// </summary>
        public void AddTransactionTablesOverrite(TableItem tableItem)
        {
            // Tables is created on first use in the same way as Payments; the table item's own
            // fields are not changed.
            if (Tables == null)
            {
                Tables = new Collection<TableItem>();
            }
            Tables.Add(tableItem);
        }
    }
}
