/*
 * Keeps the repository's Discounts dictionary in step with database change notifications for one
 * discount ID. Delete drops the entry, Insert loads it from the sales context when it is absent,
 * and Update copies changed columns from a fresh database read onto the stored object. Every
 * outcome, including skips, is reported through the optional action callback.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Discounts;
using System;
using System.Collections.Generic;
using System.Linq;
namespace PrisaZa.BriteFen.Database.Notifications
{
    public class ChangeDiscount : DBChange
    {
        public override void Delete(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            if (repository.Discounts.ContainsKey(ID))
            {
                // The entry is read before it is removed so the log message can still show its
                // name.
                var discount = repository.Discounts[ID];
                repository.Discounts.Remove(ID);
                action?.Invoke($"DISCOUNT: {discount.Name}({discount.ID}) has been removed from repository");
            }
            else
            {
                action?.Invoke($"DISCOUNT: does not exist ({ID}) in repository and has not been removed from repository");
            }

        }
        public override void Insert(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // An ID that is already present is only logged, so Insert never refreshes stored data;
            // Update does that.
            if (!repository.Discounts.ContainsKey(ID))
            {
                var discount = dbm.Sales.GetDiscountByIds(repository, ID, DBOption.BY_IDS);
                if (discount != null)
                {
                    // The entry is keyed by the fetched discount's own ID, not by the notification
                    // ID.
                    repository.Discounts.Add(discount.ID, discount);
                    action?.Invoke($"DISCOUNT: {discount.Name}({discount.ID}) has been inserted into repository.");
                    return;
                }
                else
                {
                    action?.Invoke($"DISCOUNT: does not exist ({ID}) in database and has not been inserted into repository.");
                    return;
                }
            }
            else
            {
                var discount = repository.Discounts[ID];
                action?.Invoke($"DISCOUNT: {discount.Name}({discount.ID}) has already been loaded into repository.");
            }
        }
        public override void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            if (IsImportantUpdate(Columns))
            {
                if (repository.Discounts.ContainsKey(ID))
                {
                    // The fresh copy only supplies values. The stored instance is updated in place
                    // rather than replaced.
                    Discount discount = dbm.Sales.GetDiscountByIds(repository, ID, DBOption.BY_IDS);
                    if (discount != null)
                    {
                        Discount stored = repository.Discounts[ID];
                        // Only Name, DisplayAs, IsEmployeeMeal and IsTransactionDiscount are
                        // copied, and other changed columns are skipped silently. Name is logged
                        // before it is assigned, so the prefix of a Name change shows the old
                        // name, e.g. 'Old(5) Name: (Old) => (New)'.
                        foreach (var column in Columns)
                        {
                            switch (column)
                            {
                                case "Name":
                                    action?.Invoke($"DISCOUNT: {stored.Name}({stored.ID}) Name: ({stored.Name}) => ({discount.Name})");
                                    stored.Name = discount.Name;
                                    break;
                                case "DisplayAs":
                                    action?.Invoke($"DISCOUNT: {stored.Name}({stored.ID}) DisplayAs: ({stored.DisplayAs}) => ({discount.DisplayAs})");
                                    stored.DisplayAs = discount.DisplayAs;
                                    break;
                                case "IsEmployeeMeal":
                                    action?.Invoke($"DISCOUNT: {stored.Name}({stored.ID}) IsEmployeeMeal: ({stored.IsEmployeeMeal}) => ({discount.IsEmployeeMeal})");
                                    stored.IsEmployeeMeal = discount.IsEmployeeMeal;
                                    break;
                                case "IsTransactionDiscount":
                                    action?.Invoke($"DISCOUNT: {stored.Name}({stored.ID}) IsTransactionDiscount: ({stored.IsTransactionDiscount}) => ({discount.IsTransactionDiscount})");
                                    stored.IsTransactionDiscount = discount.IsTransactionDiscount;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        action?.Invoke($"DISCOUNT: does not exist ({ID}) in database and has not been updated in repository");
                        return;
                    }
                }
                else
                {
                    action?.Invoke($"DISCOUNT: does not exist ({ID}) in repository and has not been updated in repository");
                }
            }
        }
    }
}
