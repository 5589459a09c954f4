/*
 * Applies one database change notification for a payment row to the repository's in-memory
 * Payments dictionary, keyed by the changed row's ID. The base class's Execute picks Delete,
 * Insert or Update from the notification's operation. Each method reports its outcome as a text
 * message through the optional callback. Delete only drops the cached entry. Insert loads the row
 * through the sales context and adds it when it is not cached yet. Update reloads the row and
 * copies only the fields named in the reported columns onto the existing cached object, so other
 * holders of that object reference see the new values.
 */
using System;

using PrisaZa.BriteFen.Objects;

namespace PrisaZa.BriteFen.Database.Notifications
{
    public class ChangePayment : DBChange
    {
        public override void Delete(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // The entry is read before Remove so its Name is still available for the message. For
            // an ID that is not cached, nothing is removed and only the "does not exist" message
            // is sent.
            if (repository.Payments.ContainsKey(ID))
            {
                Objects.Payments.Payment payment = repository.Payments[ID];
                repository.Payments.Remove(ID);

                action?.Invoke(string.Format("PAYMENT: {0}({1}) has been removed from repository", payment.Name, payment.ID));
            }
            else action?.Invoke(string.Format("PAYMENT: does not exist ({0}) in repository and has not been removed from repository", this.ID));
        }

        public override void Insert(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // An entry that is already cached is left as it is rather than reloaded, so a repeated
            // insert notification for the same ID never reaches Add with a duplicate key.
            if (!repository.Payments.ContainsKey(ID))
            {
                // A null result means the row could not be loaded, and the repository is left
                // unchanged apart from the message.
                Objects.Payments.Payment payment = dbm.Sales.GetPaymentById(repository, ID, DBOption.BY_IDS);
                if (payment != null)
                {
                    repository.Payments.Add(payment.ID, payment);
                    action?.Invoke(string.Format("PAYMENT: {0}({1}) has been inserted into repository.", payment.Name, payment.ID));
                }
                else action?.Invoke(string.Format("PAYMENT: does not exist ({0}) in database and has not been inserted into repository.", this.ID));
            }
            else
            {
                Objects.Payments.Payment payment = repository.Payments[ID];
                action?.Invoke(string.Format("PAYMENT: {0}({1}) has already been loaded into repository.", payment.Name, payment.ID));
            }
        }

        public override void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // Notifications whose only changed columns are ModifiedOn and/or ModifiedBy are
            // dropped here, without any message.
            if (IsImportantUpdate(this.Columns))
            {
                if (repository.Payments.ContainsKey(ID))
                {
                    // The freshly loaded copy serves only as a source of values. The cached object
                    // is kept and mutated so that its identity is preserved.
                    Objects.Payments.Payment payment = dbm.Sales.GetPaymentById(repository, ID, DBOption.BY_IDS);
                    if (payment != null)
                    {
                        Objects.Payments.Payment repositoryPayment = repository.Payments[ID];

                        // Column names that no case matches are skipped. Each message is sent
                        // before the assignment, so it shows the old value next to the new one.
                        foreach (string column in this.Columns)
                        {
                            switch (column)
                            {
                                case "Name":
                                    action?.Invoke(string.Format("PAYMENT: {0}({1}) Name: ({2}) => ({3})", repositoryPayment.Name, repositoryPayment.ID, repositoryPayment.Name, payment.Name));
                                    repositoryPayment.Name = payment.Name;
                                    break;

                                case "DisplayAs":
                                    action?.Invoke(string.Format("PAYMENT: {0}({1}) DisplayAs: ({2}) => ({3})", repositoryPayment.Name, repositoryPayment.ID, repositoryPayment.DisplayAs, payment.DisplayAs));
                                    repositoryPayment.DisplayAs = payment.DisplayAs;
                                    break;

                                // A change to this foreign key column is applied by swapping in
                                // the Category reference taken from the reloaded payment.
                                case "PaymentCategoryID":
                                    action?.Invoke(string.Format("PAYMENT: {0}({1}) Category: ({2}) => ({3})", repositoryPayment.Name, repositoryPayment.ID, repositoryPayment.Category.Name, payment.Category.Name));
                                    repositoryPayment.Category = payment.Category;
                                    break;
                            }
                        }
                    }
                    else action?.Invoke(string.Format("PAYMENT: does not exist ({0}) in database and has not been updated in repository", this.ID));
                }
                else action?.Invoke(string.Format("PAYMENT: does not exist ({0}) in repository and has not been updated in repository", this.ID));
            };
        }
    }
}
