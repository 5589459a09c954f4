/*
 * Collects successive snapshots of one order, numbers them, and turns the differences between
 * consecutive snapshots into a growing list of actions that are also raised as events. Add accepts
 * the first snapshot whatever its status and seeds the list with opening actions. Each later
 * snapshot that is not a duplicate and whose status is not NEW is compared with the one stored
 * just before it. The comparison flattens each snapshot's product tree into one entry per unit,
 * keyed by PLU, sub-category and an occurrence index, so the same item can be paired across
 * snapshots. Every action passes through OnTransactionChangeAction, and each action's Order is the
 * list length plus one when it is built, so the sequence of Verify calls sets the action
 * numbering.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.BriteFen.Objects.Products;

namespace PrisaZa.BriteFen.Objects.Transactions
{
    /// <summary>
    /// Keeps snapshots in arrival order. Actions only grows, and its Order values run 1, 2, 3 in
    /// the order the actions were emitted.
    /// </summary>
    public class TransactionGroup
    {
        /// <summary>
        /// Counter shared by every GetFlattedProducts call on this group and never reset, so
        /// GroupID values keep rising. Flattening the same snapshot twice therefore gives different
        /// GroupIDs, which is why matching between snapshots uses GroupOrder and not GroupID.
        /// </summary>
        private int groupID = 0;

        public TransactionGroup(string id)
        {
            ID = id;
            // Time stays blank until the first snapshot is added, and only that snapshot ever sets
            // it.
            Time = new TimeInfo();
            Transactions = new Collection<Transaction>();
            Actions = new Collection<TransactionAction>();
        }

        public string ID { get; }

        public TimeInfo Time { get; }

        /// <summary>
        /// Read from the first stored snapshot, which Add always stores with Order 1.
        /// </summary>
        public string Number { get { return Transactions.First().NumberRaw; } }

        public int Count
        {
            // Counts stored snapshots only; duplicates and rejected NEW snapshots are not
            // included.
            get { return Transactions.Count; }
        }

        public TransactionStatus Status
        {
            // Status of the snapshot with the highest Order, which is the latest one accepted; a
            // rejected snapshot never changes it.
            get { return Transactions.OrderByDescending(x => x.Order).FirstOrDefault().Status; }
        }

        /// <summary>
        /// Accepted snapshots in insertion order. VerifyChanges reads the last two by position, so
        /// entries are meant to arrive only through Add, which also assigns Order and runs the
        /// comparison.
        /// </summary>
        public ICollection<Transaction> Transactions { get; }

        /// <summary>
        /// Every emitted action, appended before its event fires; it is never trimmed or reordered.
        /// </summary>
        public ICollection<TransactionAction> Actions { get; }

        /// <summary>
        /// Raised once per action, after that action is already stored in Actions.
        /// </summary>
        public event EventHandler<ParserTransactionActionEventArgs> TransactionChangeAction;

        /// <summary>
        /// Raised when a snapshot whose checksum is already in the group is offered; that snapshot
        /// is not stored and no actions are built from it.
        /// </summary>
        public event EventHandler<ParserTransactionDuplicateEventArgs> TransactionDuplicate;

        /// <summary>
        /// Returns true only when the snapshot is stored. Example: for a group holding snapshots 1
        /// and 2, a PAID snapshot is stored with Order 3 and snapshot 2 is compared with it; a NEW
        /// snapshot instead returns false and raises no event.
        /// </summary>
        public bool Add(Transaction transaction)
        {
            bool added = false;
            // The duplicate test uses Checksum only and checks every stored snapshot, not just the
            // latest one.
            if (Transactions.Any(x => x.Checksum == transaction.Checksum))
            {
                TransactionDuplicate?.Invoke(this, new ParserTransactionDuplicateEventArgs(transaction));
            }
            else
            {
                // The position the snapshot will take, counted before it is added.
                int count = this.Transactions.Count + 1;
                // The first snapshot fixes the group's time and produces the opening actions
                // instead of a comparison, because there is nothing earlier to compare it with.
                if (count == 1)
                {
                    transaction.Order = count;
                    this.Transactions.Add(transaction);
                    this.SetTimeInfo(transaction);
                    this.GenerateDefaultActions(transaction);
                    added = true;
                }
                else if (transaction.Status != TransactionStatus.NEW)
                {
                    // A later snapshot is kept only if its status is not NEW. A NEW one is dropped
                    // without an event, so among snapshots stored through Add only the first can
                    // have status NEW.
                    transaction.Order = count;
                    this.Transactions.Add(transaction);
                    // Runs after the Add so that the new snapshot is the last element
                    // VerifyChanges reads.
                    this.VerifyChanges();
                    added = true;
                }
            }
            // False for duplicates and for NEW snapshots that arrive after the first.
            return added;
        }

        /// <summary>
        /// Expands a snapshot's product tree into one entry per unit, so a line with Quantity 3
        /// becomes three entries, each with its own copies of ingredients and qualifiers. Entries
        /// are built anew on every call. GroupOrder numbers repeated units of the same PLU and
        /// sub-category 0, 1, 2 within their parent list, and VerifyProductChanges pairs units on
        /// that value.
        /// </summary>
        private ICollection<FlatProductItem> GetFlattedProducts(Transaction transaction)
        {
            var flattedProducts = new Collection<FlatProductItem>();

            // The int casts below drop fractional quantities, and a quantity of 0 or less produces
            // no entries for that line.
            foreach (ProductItem productItem in transaction.Products)
            {
                //Check if product is a combo
                if (productItem.Product.IsMealSet)
                {
                    // One GroupID per meal line, shared by every unit of that line.
                    int groupOrder = ++this.groupID;

                    //Check the quantity of the combo
                    for (int Q = 0; Q < (int)productItem.Quantity; Q++)
                    {
                        // GroupOrder is counted before the meal is added to flattedProducts, so
                        // the first unit gets 0. This count reads SubCategory.Name with a null
                        // check, like the assignment above it.
                        FlatProductItem meal = new FlatProductItem()
                        {
                            IsMealSet = true,
                            Name = productItem.Name,
                            DisplayAs = productItem.DisplayAs,
                            PLU = productItem.Product.PLU,
                            Price = productItem.Price,
                            SubCategory = productItem.Product.SubCategory?.Name,
                            Category = productItem.Product.Category?.Name,
                            GroupID = groupOrder,
                            GroupOrder = flattedProducts.Count(f => f.IsMealSet == true && f.IsQualifier == false && f.PLU == productItem.Product.PLU && f.SubCategory == productItem.Product.SubCategory?.Name),
                        };

                        //Check if combo has ingredients
                        if (productItem.Products.Count > 0)
                        {
                            //Check the internal items of combo (ingredients)
                            foreach (ProductItem ingredient in productItem.Products)
                            {
                                //Set next group ID
                                int groupOrderForIngredient = ++this.groupID;

                                //Set next group ID
                                int groupOrderForQualifier = ++this.groupID;

                                //Check the quantity of the internal item
                                int quantity = (int)(ingredient.Quantity / productItem.Quantity);
                                // The ingredient's quantity is its total across all meal units, so
                                // it is divided by the meal quantity and truncated. Example: meal
                                // Quantity 2 with ingredient Quantity 3 gives (int)1.5 = 1 per
                                // meal. Two new IDs are taken per ingredient for each meal unit,
                                // so units of the same meal get different ingredient GroupIDs.
                                for (int i = 0; i < quantity; i++)
                                {
                                    // GroupOrder counts matching ingredients already in this meal
                                    // unit, so it starts again at 0 for each unit.
                                    FlatProductItem flatIngredient = new FlatProductItem()
                                    {
                                        Name = ingredient.Name,
                                        DisplayAs = ingredient.DisplayAs,
                                        PLU = ingredient.Product.PLU,
                                        Price = ingredient.Price,
                                        SubCategory = ingredient.Product.SubCategory?.Name,
                                        Category = ingredient.Product.Category?.Name,
                                        GroupID = groupOrderForIngredient,
                                        GroupOrder = meal.Products.Count(f => f.IsMealSet == false && f.IsQualifier == false && f.PLU == ingredient.Product.PLU && f.SubCategory == ingredient.Product.SubCategory?.Name),
                                    };

                                    //Check if internal item has modifiers
                                    if (ingredient.Products.Count > 0)
                                    {
                                        //Check the modifiers of the internal item
                                        foreach (ProductItem qualifier in ingredient.Products)
                                        {
                                            //Check the quantity of modifier
                                            int count = (int)(qualifier.Quantity / ingredient.Quantity);
                                            // The qualifier quantity is divided by the
                                            // ingredient's total quantity. Example: meal Quantity
                                            // 2, ingredient Quantity 2 and qualifier Quantity 2
                                            // give one qualifier on each ingredient unit.
                                            for (int j = 0; j < count; j++)
                                            {
                                                // GroupOrder here is counted only within this
                                                // ingredient unit, so two identical qualifiers on it
                                                // get 0 and 1.
                                                FlatProductItem flatQualifier = new FlatProductItem()
                                                {
                                                    IsQualifier = true,
                                                    Name = qualifier.Name,
                                                    DisplayAs = qualifier.DisplayAs,
                                                    PLU = qualifier.Product.PLU,
                                                    Price = qualifier.Price,
                                                    SubCategory = qualifier.Product.SubCategory?.Name,
                                                    Category  = qualifier.Product.Category?.Name,
                                                    GroupID = groupOrderForQualifier,
                                                    GroupOrder = flatIngredient.Products.Count(f => f.IsMealSet == false && f.IsQualifier == true && f.PLU == qualifier.Product.PLU && f.SubCategory == qualifier.Product.SubCategory?.Name),
                                                };

                                                flatIngredient.Products.Add(flatQualifier);
                                            }
                                        }
                                    }

                                    // Added after its GroupOrder was computed, so the first
                                    // matching unit gets 0 and the next unit's count includes this
                                    // one.
                                    meal.Products.Add(flatIngredient);
                                }
                            }
                        }

                        // A meal unit is appended only after all its ingredients are built, and
                        // the next unit's GroupOrder count includes it.
                        flattedProducts.Add(meal);
                    }
                }
                else
                {
                    //Set next group ID
                    int groupOrder = ++this.groupID;

                    //Set next group ID
                    int groupOrderForQualifier = ++this.groupID;

                    //Check the quantity
                    for (int Q = 0; Q < (int)productItem.Quantity; Q++)
                    {
                        // Unlike meals, both IDs are taken once per line outside the unit loop, so
                        // every unit of a plain line shares the same GroupID and qualifier
                        // GroupID. GroupOrder counts top-level items with the same PLU and
                        // sub-category across all lines seen so far. Example: a line with PLU 10
                        // and Quantity 2 gives 0 and 1, and a later line with PLU 10 and Quantity
                        // 1 gives 2, which keeps the key unique within one flattening.
                        FlatProductItem flatProductItem = new FlatProductItem()
                        {
                            Name = productItem.Name,
                            DisplayAs = productItem.DisplayAs,
                            PLU = productItem.Product.PLU,
                            Price = productItem.Price,
                            SubCategory = productItem.Product.SubCategory?.Name,
                            Category = productItem.Product.Category?.Name,
                            GroupID = groupOrder,
                            GroupOrder = flattedProducts.Count(f => f.IsMealSet == false && f.IsQualifier == false && f.PLU == productItem.Product.PLU && f.SubCategory == productItem.Product.SubCategory?.Name),
                        };

                        //Check if product has modifiers
                        if (productItem.Products.Count > 0)
                        {
                            //Check the modifiers of the product
                            foreach (ProductItem qualifierItem in productItem.Products)
                            {
                                //Check the quantity of the modifier
                                int quantity = (int)(qualifierItem.Quantity / productItem.Quantity);
                                // The qualifier total is divided by the line quantity and
                                // truncated. Example: a line of Quantity 2 with qualifier Quantity
                                // 4 gives 2 qualifiers on each unit.
                                for (int i = 0; i < quantity; i++)
                                {
                                    // GroupOrder counts only within this unit, so identical
                                    // qualifiers on different units each start at 0.
                                    FlatProductItem flatQualifier = new FlatProductItem()
                                    {
                                        IsQualifier = true,
                                        Name = qualifierItem.Name,
                                        DisplayAs = qualifierItem.DisplayAs,
                                        PLU = qualifierItem.Product.PLU,
                                        Price = qualifierItem.Price,
                                        SubCategory = qualifierItem.Product.SubCategory?.Name,
                                        Category = qualifierItem.Product.Category?.Name,
                                        GroupID = groupOrderForQualifier,
                                        GroupOrder = flatProductItem.Products.Count(f => f.IsMealSet == false && f.IsQualifier == true && f.PLU == qualifierItem.Product.PLU && f.SubCategory == qualifierItem.Product.SubCategory?.Name),
                                    };

                                    flatProductItem.Products.Add(flatQualifier);
                                }
                            }
                        }

                        flattedProducts.Add(flatProductItem);
                    }
                }
            }

            // The top-level list holds meal units and plain product units; ingredients and
            // qualifiers are reachable only through each entry's Products.
            return flattedProducts;
        }

        public override string ToString()
        {
            // Number and Status both read the stored snapshots, so the group needs at least one
            // snapshot before this is called.
            return string.Format("[{0}: ID={1}, Number={2}, Count={3}, Status={4}]", GetType().Name, this.ID, this.Number, this.Count, this.Status);
        }

        /// <summary>
        /// Called only for the first snapshot, so the group keeps the opening snapshot's times even
        /// as later snapshots arrive.
        /// </summary>
        private void SetTimeInfo(Transaction transaction)
        {
            this.Time.Utc = transaction.Utc;
            this.Time.UtcTime = transaction.UtcTime;
            this.Time.LocalTime = transaction.LocalTime;
        }

        /// <summary>
        /// Builds the opening actions for the first snapshot. Each action is stored before the next
        /// is built, so Order counts up. Example: a NEW snapshot with two plain product units gives
        /// New 1, Register 2, Employee 3 and ProductAdded 4 and 5.
        /// </summary>
        private void GenerateDefaultActions(Transaction transaction)
        {
            //Generate default actions
            if (transaction.Status == TransactionStatus.SERVED)
            {
                // A snapshot that is already SERVED on arrival gets only a type action if it is a
                // refund, then a served action; it gets no register, employee or product actions.
                if (transaction.Type == TransactionType.REFUND)
                {
                    // Built before the served action, so a refund served on arrival numbers Type 1
                    // and Served 2.
                    var transactionTypeAction = new TransactionTypeAction { Transaction = transaction, ActionDateTime = transaction.UtcTime, Order = this.Actions.Count + 1, Type = transaction.Type };
                    this.OnTransactionChangeAction(transactionTypeAction);
                }

                // Duration is 0 because there is no earlier snapshot to measure from.
                // SendTransaction is set on this path as well as on the later SERVED path that
                // finds no PAID snapshot.
                var transactionAction = new TransactionServedAction { Transaction = transaction, ActionDateTime = transaction.UtcTime, Order = this.Actions.Count + 1, Duration = 0, SendTransaction = true };
                this.OnTransactionChangeAction(transactionAction);

                // The return keeps the SERVED path from also emitting the New, register, employee
                // and product actions below.
                return;
            }

            //Always add a new transaction action
            var transactionNewAction = new TransactionNewAction { Transaction = transaction, ActionDateTime = transaction.UtcTime, Order = this.Actions.Count + 1 };
            this.OnTransactionChangeAction(transactionNewAction);

            //Always add a register transaction action
            var transactionRegisterAction = new TransactionRegisterAction { Transaction = transaction, ActionDateTime = transaction.UtcTime, Order = this.Actions.Count + 1, Register = transaction.Register };
            this.OnTransactionChangeAction(transactionRegisterAction);

            //Always add an employee transaction action
            var transactionEmployeeAction = new TransactionEmployeeAction { Transaction = transaction, ActionDateTime = transaction.UtcTime, Order = this.Actions.Count + 1, Employee = transaction.Employee };
            this.OnTransactionChangeAction(transactionEmployeeAction);

            //The manager transaction action doesn't need to be added every time on the actions

            //Add all products and its components, combos and its internal items, and the modifiers
            ICollection<FlatProductItem> flattedProducts = this.GetFlattedProducts(transaction);
            // One action per top-level unit; ingredients and qualifiers travel inside the entry
            // instead of getting actions of their own.
            foreach (FlatProductItem productItem in flattedProducts)
            {
                TransactionAction transactionAction = null;
                if (productItem.IsMealSet)
                {
                    // A meal entry carries its ingredients, with their qualifiers, in its
                    // Products; a plain entry carries its qualifiers there.
                    transactionAction = new TransactionMealAddedAction { Transaction = transaction, ActionDateTime = transaction.UtcTime, Order = this.Actions.Count + 1, Meal = productItem };
                }
                else
                {
                    transactionAction = new TransactionProductAddedAction { Transaction = transaction, ActionDateTime = transaction.UtcTime, Order = this.Actions.Count + 1, Product = productItem };
                }

                //Add the informational actions (meal, product and ingredients added)
                if (transactionAction != null)
                {
                    this.OnTransactionChangeAction(transactionAction);
                }
            }

            //Add specific action if the transaction is paid
            if (transaction.Status == TransactionStatus.PAID)
            {
                // Duration is 0 because no earlier NEW snapshot exists to measure from when the
                // group opens already PAID.
                var transactionAction = new TransactionPaidAction { Transaction = transaction, ActionDateTime = transaction.UtcTime, Order = this.Actions.Count + 1, Gross = transaction.Gross, Duration = 0 };
                this.OnTransactionChangeAction(transactionAction);
            }
        }

        /// <summary>
        /// Compares the last two stored snapshots; Add calls it only once at least two are stored.
        /// </summary>
        private void VerifyChanges()
        {
            int count = this.Transactions.Count;

            //Makes no sense to check if the transaction is the first in the group
            int firstTransactionIndex = count - 2;
            int secondTransactionIndex = count - 1;

            // ElementAt follows insertion order, so these are the previous snapshot and the one
            // just added.
            var firstTransaction = this.Transactions.ElementAt(firstTransactionIndex);
            var secondTransaction = this.Transactions.ElementAt(secondTransactionIndex);

            // The call order below sets the action numbering: register, employee, manager,
            // products, discounts, sub-total, reason, type, then status. A status change is
            // therefore numbered after the content changes of the same snapshot.
            this.VerifyRegisterChanges(firstTransaction, secondTransaction);

            this.VerifyEmployeeChanges(firstTransaction, secondTransaction);

            this.VerifyManagerChanges(firstTransaction, secondTransaction);

            this.VerifyProductChanges(firstTransaction, secondTransaction);

            this.VerifyDiscountChanges(firstTransaction, secondTransaction);

            this.VerifySubTotalChanges(firstTransaction, secondTransaction);

            this.VerifyReasonChanges(firstTransaction, secondTransaction);

            this.VerifyTypeChanges(firstTransaction, secondTransaction);

            this.VerifyStatusChanges(firstTransaction, secondTransaction);
        }

        /// <summary>
        /// Emits a type action only when the type differs. SendTransaction is true only when the
        /// new type is REFUND and the new snapshot is already PAID or SERVED; a refund that is
        /// still open, or a change away from REFUND, is emitted with it false.
        /// </summary>
        private void VerifyTypeChanges(Transaction firstTransaction, Transaction secondTransaction)
        {
            if (firstTransaction.Type != secondTransaction.Type)
            {
                bool sendTransaction = false;
                if (secondTransaction.Type == TransactionType.REFUND)
                {
                    if (secondTransaction.Status == TransactionStatus.PAID || secondTransaction.Status == TransactionStatus.SERVED)
                    {
                        sendTransaction = true;
                    }
                }

                var transactionTypeAction = new TransactionTypeAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Type = secondTransaction.Type, SendTransaction = sendTransaction };
                this.OnTransactionChangeAction(transactionTypeAction);
            }
        }

        /// <summary>
        /// Emits at most one action, chosen by the new status, and only when that status differs
        /// from the previous snapshot's. Durations are whole seconds because the int cast drops the
        /// fraction.
        /// </summary>
        private void VerifyStatusChanges(Transaction firstTransaction, Transaction secondTransaction)
        {
            if (firstTransaction.Status != secondTransaction.Status)
            {
                TransactionAction transactionAction = null;
                switch (secondTransaction.Status)
                {
                    case TransactionStatus.NEW:
                        transactionAction = new TransactionNewAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1 };
                        break;

                    case TransactionStatus.INPROGRESS:
                        // INPROGRESS right after DTSTORE counts as a recall, and Duration is how
                        // long the order stayed stored. Example: snapshots 90.7 seconds apart give
                        // Duration 90.
                        if (firstTransaction.Status == TransactionStatus.DTSTORE)
                        {
                            var duration = (int)(secondTransaction.UtcTime - firstTransaction.UtcTime).TotalSeconds;
                            transactionAction = new TransactionRecallAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Duration = duration };
                        }
                        else
                        {
                            transactionAction = new TransactionInProgressAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1 };
                        }
                        break;

                    case TransactionStatus.DTSTORE:
                        transactionAction = new TransactionStoredAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1 };
                        break;

                    case TransactionStatus.PAID:
                        int seconds = 0;
                        // Measures from the first stored NEW snapshot. Because Add rejects later
                        // NEW snapshots, that can only be the opening one; if the group opened
                        // with another status, Duration stays 0.
                        var transaction = this.Transactions.FirstOrDefault(x => x.Status == TransactionStatus.NEW);
                        if (transaction != null)
                        {
                            seconds = (int)(secondTransaction.UtcTime - transaction.UtcTime).TotalSeconds;
                        }
                        transactionAction = new TransactionPaidAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Gross = secondTransaction.Gross, Duration = seconds };
                        break;

                    case TransactionStatus.SERVED:
                        // Measures from the earliest PAID snapshot. With none, Duration is null
                        // and SendTransaction is set, so a served order with no recorded payment
                        // is still flagged.
                        var transaction2 = this.Transactions.FirstOrDefault(x => x.Status == TransactionStatus.PAID);
                        if (transaction2 != null)
                        {
                            var duration = (int)(secondTransaction.UtcTime - transaction2.UtcTime).TotalSeconds;
                            transactionAction = new TransactionServedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Duration = duration };
                        }
                        else
                        {
                            transactionAction = new TransactionServedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Duration = null, SendTransaction = true };
                        }
                        break;
                }

                // Any status with no case above leaves the action null, so a change to it emits
                // nothing.
                if (transactionAction != null)
                {
                    this.OnTransactionChangeAction(transactionAction);
                }
            }
        }

        private void VerifyRegisterChanges(Transaction firstTransaction, Transaction secondTransaction)
        {
            // Compares register numbers rather than Register objects, so a new Register instance
            // with the same number emits nothing. Going from no register to a register counts as a
            // change, while null on both sides does not.
            var firstRegister = firstTransaction?.Register?.Number;
            var secondRegister = secondTransaction?.Register?.Number;
            if (firstRegister != secondRegister)
            {
                var transactionRegisterAction = new TransactionRegisterAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Register = secondTransaction.Register };
                this.OnTransactionChangeAction(transactionRegisterAction);
            }
        }

        private void VerifyEmployeeChanges(Transaction firstTransaction, Transaction secondTransaction)
        {
            // Same rule as registers, applied to employee numbers.
            if (firstTransaction?.Employee?.Number != secondTransaction?.Employee?.Number)
            {
                var transactionEmployeeAction = new TransactionEmployeeAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Employee = secondTransaction.Employee };
                this.OnTransactionChangeAction(transactionEmployeeAction);
            }
        }

        private void VerifyManagerChanges(Transaction firstTransaction, Transaction secondTransaction)
        {
            // Manager changes appear only here, never among the opening actions, so a manager who
            // first shows up on a later snapshot appears as a change from null.
            if (firstTransaction?.Manager?.Number != secondTransaction?.Manager?.Number)
            {
                var transactionManagerAction = new TransactionManagerAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Manager = secondTransaction.Manager };
                this.OnTransactionChangeAction(transactionManagerAction);
            }
        }

        /// <summary>
        /// Pairs units of the two snapshots on PLU, SubCategory and GroupOrder, never on GroupID,
        /// which differs on every flattening. Price and name are not in the key, so a change to
        /// them alone emits nothing. Both snapshots are flattened again here, which uses up more
        /// groupID values. Example: two burgers before (GroupOrder 0 and 1) and one after means
        /// unit 0 pairs and unit 1 becomes a single ProductRemoved.
        /// </summary>
        private void VerifyProductChanges(Transaction firstTransaction, Transaction secondTransaction)
        {
            ICollection<FlatProductItem> firstFlattedProducts = this.GetFlattedProducts(firstTransaction);
            ICollection<FlatProductItem> secondFlattedProducts = this.GetFlattedProducts(secondTransaction);

            //Combos removed verification
            IEnumerable<FlatProductItem> firstMeals = firstFlattedProducts.Where(p => p.IsMealSet);
            IEnumerable<FlatProductItem> secondMeals = secondFlattedProducts.Where(p => p.IsMealSet);
            // Removal pass: its actions carry the previous snapshot's entries. Children are
            // compared only when the parent unit pairs, so removing a whole meal emits one action,
            // not one per ingredient or qualifier.
            if (firstMeals.Any())
            {
                foreach (FlatProductItem firstMeal in firstMeals)
                {
                    FlatProductItem secondMeal = secondMeals.FirstOrDefault(x => x.PLU == firstMeal.PLU && x.SubCategory == firstMeal.SubCategory && x.GroupOrder == firstMeal.GroupOrder);
                    if (secondMeal == null)
                    {
                        //Meal removed, the first meal does not exist on the second meals
                        var transactionMealRemovedAction = new TransactionMealRemovedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Meal = firstMeal };
                        this.OnTransactionChangeAction(transactionMealRemovedAction);
                    }
                    else
                    {
                        //Check if meal has internal items (ingredients)
                        if (firstMeal.Products.Any())
                        {
                            //Verify each ingredient of the first meal
                            foreach (FlatProductItem firstIngredient in firstMeal.Products)
                            {
                                // The ingredient is matched only inside the paired meal unit,
                                // because ingredient GroupOrder starts again for each unit.
                                FlatProductItem secondIngredient = secondMeal.Products.FirstOrDefault(x => x.PLU == firstIngredient.PLU && x.SubCategory == firstIngredient.SubCategory && x.GroupOrder == firstIngredient.GroupOrder);
                                if (secondIngredient == null)
                                {
                                    var transactionMealIngredientRemovedAction = new TransactionMealIngredientRemovedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Ingredient = firstIngredient, Meal = firstMeal };
                                    this.OnTransactionChangeAction(transactionMealIngredientRemovedAction);
                                }
                                else
                                {
                                    //Check if internal item has modifiers
                                    if (firstIngredient.Products.Any())
                                    {
                                        //Verify each modifier component
                                        foreach (FlatProductItem firstQualifier in firstIngredient.Products)
                                        {
                                            FlatProductItem secondQualifier = secondIngredient.Products.FirstOrDefault(x => x.PLU == firstQualifier.PLU && x.SubCategory == firstQualifier.SubCategory && x.GroupOrder == firstQualifier.GroupOrder);
                                            if (secondQualifier == null)
                                            {
                                                // Parent is the ingredient, not the meal, so the
                                                // action names the item the qualifier was attached
                                                // to.
                                                var transactionQualifierRemovedAction = new TransactionQualifierRemovedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Qualifier = firstQualifier, Parent = firstIngredient };
                                                this.OnTransactionChangeAction(transactionQualifierRemovedAction);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Combos added verifications
            if (secondMeals.Any())
            {
                // Addition pass mirrors the removal pass from the new snapshot's side, and its
                // actions carry the new snapshot's entries.
                foreach (FlatProductItem secondMeal in secondMeals)
                {
                    FlatProductItem firstMeal = firstMeals.FirstOrDefault(x => x.PLU == secondMeal.PLU && x.SubCategory == secondMeal.SubCategory && x.GroupOrder == secondMeal.GroupOrder);
                    if (firstMeal == null)
                    {
                        //Meal added, the second meal does not exist on the first meals
                        var transactionMealAddedAction = new TransactionMealAddedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Meal = secondMeal };
                        this.OnTransactionChangeAction(transactionMealAddedAction);
                    }
                    else
                    {
                        //Check if meal has internal items (ingredients)
                        if (secondMeal.Products.Any())
                        {
                            //Verify each ingredient of the second meal
                            foreach (FlatProductItem secondIngredient in secondMeal.Products)
                            {
                                FlatProductItem firstIngredient = firstMeal.Products.FirstOrDefault(x => x.PLU == secondIngredient.PLU && x.SubCategory == secondIngredient.SubCategory && x.GroupOrder == secondIngredient.GroupOrder);
                                if (firstIngredient == null)
                                {
                                    var transactionMealIngredientAddedAction = new TransactionMealIngredientAddedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Ingredient = secondIngredient, Meal = secondMeal };
                                    this.OnTransactionChangeAction(transactionMealIngredientAddedAction);
                                }
                                else
                                {
                                    //Check if internal item has modifiers
                                    if (secondIngredient.Products.Any())
                                    {
                                        //Verify each modifier component
                                        foreach (FlatProductItem secondQualifier in secondIngredient.Products)
                                        {
                                            FlatProductItem firstQualifier = firstIngredient.Products.FirstOrDefault(x => x.PLU == secondQualifier.PLU && x.SubCategory == secondQualifier.SubCategory && x.GroupOrder == secondQualifier.GroupOrder);
                                            if (firstQualifier == null)
                                            {
                                                var transactionQualifierAddedAction = new TransactionQualifierAddedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Qualifier = secondQualifier, Parent = secondIngredient };
                                                this.OnTransactionChangeAction(transactionQualifierAddedAction);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Products removed verification
            IEnumerable<FlatProductItem> firstProducts = firstFlattedProducts.Where(p => !p.IsMealSet);
            // Plain products are paired only with plain products, so a line that changes between
            // meal and non-meal shows up as one removal and one addition.
            IEnumerable<FlatProductItem> secondProducts = secondFlattedProducts.Where(p => !p.IsMealSet);
            if (firstProducts.Any())
            {
                foreach (FlatProductItem firstProductItem in firstProducts)
                {
                    FlatProductItem secondProductItem = secondProducts.FirstOrDefault(x => x.PLU == firstProductItem.PLU && x.SubCategory == firstProductItem.SubCategory && x.GroupOrder == firstProductItem.GroupOrder);
                    if (secondProductItem == null)
                    {
                        //Product removed, the first product does not exist on the second products
                        var transactionProductRemovedAction = new TransactionProductRemovedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Product = firstProductItem };
                        this.OnTransactionChangeAction(transactionProductRemovedAction);
                    }
                    else
                    {
                        //Check if modifiers
                        if (firstProductItem.Products.Any())
                        {
                            //Verify each modifier component
                            foreach (FlatProductItem firstQualifier in firstProductItem.Products)
                            {
                                // Qualifiers are paired inside the matched unit on the same
                                // three-part key.
                                FlatProductItem secondQualifier = secondProductItem.Products.FirstOrDefault(x => x.PLU == firstQualifier.PLU && x.SubCategory == firstQualifier.SubCategory && x.GroupOrder == firstQualifier.GroupOrder);
                                if (secondQualifier == null)
                                {
                                    var transactionQualifierRemovedAction = new TransactionQualifierRemovedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Qualifier = firstQualifier, Parent = firstProductItem };
                                    this.OnTransactionChangeAction(transactionQualifierRemovedAction);
                                }
                            }
                        }
                    }
                }
            }

            //Products added verification
            if (secondProducts.Any())
            {
                foreach (FlatProductItem secondProductItem in secondProducts)
                {
                    // Additions are found from the new side. Example: a quantity rise from 1 to 3
                    // gives ProductAdded for GroupOrder 1 and 2.
                    FlatProductItem firstProductItem = firstProducts.FirstOrDefault(x => x.PLU == secondProductItem.PLU && x.SubCategory == secondProductItem.SubCategory && x.GroupOrder == secondProductItem.GroupOrder);
                    if (firstProductItem == null)
                    {
                        //Product added, the second product does not exist on the first products
                        var transactionProductAddedAction = new TransactionProductAddedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Product = secondProductItem };
                        this.OnTransactionChangeAction(transactionProductAddedAction);
                    }
                    else
                    {
                        //Check if modifiers
                        if (secondProductItem.Products.Any())
                        {
                            //Verify each modifier component
                            foreach (FlatProductItem secondQualifier in secondProductItem.Products)
                            {
                                FlatProductItem firstQualifier = firstProductItem.Products.FirstOrDefault(x => x.PLU == secondQualifier.PLU && x.SubCategory == secondQualifier.SubCategory && x.GroupOrder == secondQualifier.GroupOrder);
                                if (firstQualifier == null)
                                {
                                    var transactionQualifierAddedAction = new TransactionQualifierAddedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Qualifier = secondQualifier, Parent = secondProductItem };
                                    this.OnTransactionChangeAction(transactionQualifierAddedAction);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports only added discounts; an item or order discount that was present before and is
        /// missing now produces no action. Item discounts are collected from the product items
        /// reached by Flatten through Products.
        /// </summary>
        private void VerifyDiscountChanges(Transaction firstTransaction, Transaction secondTransaction)
        {
            //Extract all items with discounts
            var firstItemDiscounts = firstTransaction.Products.Flatten(p => p.Products).SelectMany(d => d.Discounts);
            var secondItemDiscounts = secondTransaction.Products.Flatten(p => p.Products).SelectMany(d => d.Discounts);

            if (secondItemDiscounts.Any())
            {
                foreach (DiscountItem secondDiscountItem in secondItemDiscounts)
                {
                    // The match reads Discount.Category and Parent.Product without null checks;
                    // Category and SubCategory are read with null checks.
                    DiscountItem firstDiscountItem = firstItemDiscounts.FirstOrDefault(x => x.Name == secondDiscountItem.Name && x.Order == secondDiscountItem.Order && x.Discount.Category.Name == secondDiscountItem.Discount.Category.Name && x.Parent.Product.PLU == secondDiscountItem.Parent.Product.PLU && x.Parent.Product.Category?.Name == secondDiscountItem.Parent.Product.Category?.Name && x.Parent.Product.SubCategory?.Name == secondDiscountItem.Parent.Product.SubCategory?.Name);
                    // A discount counts as new when no earlier item discount has the same name,
                    // order, discount category, and parent product PLU, category and sub-category.
                    if (firstDiscountItem == null)
                    {
                        //Discount added, the second discount does not exist on the first discounts
                        var flatDiscountItem = new FlatDiscountItem { Name = secondDiscountItem.Name, DisplayAs = secondDiscountItem.DisplayAs, Category = secondDiscountItem.Discount.Category.Name, Amount = secondDiscountItem.Amount, Quantity = secondDiscountItem.Quantity };
                        // The parent line is copied into one FlatProductItem with its whole-line
                        // Quantity and Price rather than being split into units, and GroupID and
                        // GroupOrder are left unset. Price and Quantity fall back to 0 when there
                        // is no parent.
                        var flatProductItem = new FlatProductItem { Name = secondDiscountItem.Parent?.Name, DisplayAs = secondDiscountItem.Parent?.DisplayAs, PLU = secondDiscountItem.Parent?.Product.PLU, Price = secondDiscountItem.Parent?.Price ?? 0, Quantity = secondDiscountItem.Parent?.Quantity ?? 0, SubCategory = secondDiscountItem.Parent?.Product.SubCategory?.Name, Category = secondDiscountItem.Parent?.Product.Category?.Name };

                        var transactionProductDiscountAddedAction = new TransactionProductDiscountAddedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Discount = flatDiscountItem, Product = flatProductItem };
                        this.OnTransactionChangeAction(transactionProductDiscountAddedAction);
                    }
                }
            }

            //Discount added verification
            ICollection<DiscountItem> firstTransactionDiscounts = firstTransaction.Discounts;
            ICollection<DiscountItem> secondTransactionDiscounts = secondTransaction.Discounts;
            if (secondTransactionDiscounts.Any())
            {
                foreach (DiscountItem secondTransactionDiscount in secondTransactionDiscounts)
                {
                    // Order-level discounts are matched on name, order and discount category name
                    // only.
                    DiscountItem firstTransactionDiscount = firstTransactionDiscounts.FirstOrDefault(x => x.Name == secondTransactionDiscount.Name && x.Order == secondTransactionDiscount.Order && x.Discount.Category.Name == secondTransactionDiscount.Discount.Category.Name);
                    if (firstTransactionDiscount == null)
                    {
                        //Discount added, the second discount does not exist on the first discounts
                        var flatDiscountItem = new FlatDiscountItem { Name = secondTransactionDiscount.Name, DisplayAs = secondTransactionDiscount.DisplayAs, Category = secondTransactionDiscount.Discount.Category.Name, Amount = secondTransactionDiscount.Amount, Quantity = secondTransactionDiscount.Quantity };

                        var transactionDiscountAddedAction = new TransactionDiscountAddedAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Discount = flatDiscountItem };
                        this.OnTransactionChangeAction(transactionDiscountAddedAction);
                    }
                }
            }
        }

        private void VerifySubTotalChanges(Transaction firstTransaction, Transaction secondTransaction)
        {
            // Compares Net and reports the new Net as the sub-total; Gross is reported only by
            // paid actions.
            if (firstTransaction.Net != secondTransaction.Net)
            {
                var transactionSubTotalAction = new TransactionSubTotalAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, SubTotal = secondTransaction.Net };
                this.OnTransactionChangeAction(transactionSubTotalAction);
            }
        }

        private void VerifyReasonChanges(Transaction firstTransaction, Transaction secondTransaction)
        {
            // Emits the new Reason whenever it differs from the previous snapshot's.
            if (firstTransaction.Reason != secondTransaction.Reason)
            {
                var transactionReasonAction = new TransactionReasonAction { Transaction = secondTransaction, ActionDateTime = secondTransaction.UtcTime, Order = this.Actions.Count + 1, Reason = secondTransaction.Reason };
                this.OnTransactionChangeAction(transactionReasonAction);
            }
        }

        /// <summary>
        /// The single path for every action. Storing it first means Actions.Count already includes
        /// it when handlers run and when the next action computes its Order. A handler that throws
        /// leaves the action stored.
        /// </summary>
        private void OnTransactionChangeAction(TransactionAction transactionAction)
        {
            this.Actions.Add(transactionAction);
            this.TransactionChangeAction?.Invoke(this, new ParserTransactionActionEventArgs(transactionAction));
        }
    }
}
