/*
 * Turns one SICOM message body into a Transaction, files it into a TransactionGroup and
 * republishes what the group reports through SendEvent. ParseTransaction parses the XML and copies
 * the message metadata. It then runs TransactionHelper setters in a fixed order: register, type,
 * date, number and status must succeed or the message is dropped, while the rest run unchecked.
 * The transaction is added to the group keyed by hour, raw number and business day key, and a
 * group is created and subscribed to on first sight. The group's action events drive trace
 * logging, and paid, served and flagged type actions are forwarded to SendEvent subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.PreParsers.Helpers;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.PreParsers
{
    public class TransactionPreParser
    {
        private readonly ILogging logger = MainLogger.GetLogger;
        public TransactionPreParser(ICollection<TransactionGroup> groups, Repository repository)
        {
            // The repository is handed only to the helper; this class never reads it again.
            this.TransactionHelper = new TransactionHelper(repository);

            this.Groups = groups;
        }

        #region Propeties
        /// <summary>
        /// Served groups are removed from this collection, whereas new groups are added to
        /// message.Groups in ParseTransaction.
        /// </summary>
        private ICollection<TransactionGroup> Groups { get; }

        public TransactionHelper TransactionHelper { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Subscribers receive the group and the transaction, plus a label, "Transaction" or
        /// "Action", that tells which of the two raise helpers fired.
        /// </summary>
        public event EventHandler<PreParserTransactionGroupEventArgs> SendEvent;

        /// <summary>
        /// Raised for paid actions, for served actions flagged SendTransaction and for type actions
        /// flagged SendTransaction; with no subscribers nothing happens.
        /// </summary>
        protected void OnSendTransaction(TransactionGroup group, Transaction transaction)
        {
            EventHandler<PreParserTransactionGroupEventArgs> handler = this.SendEvent;
            handler?.Invoke(this, new PreParserTransactionGroupEventArgs(group, transaction, "Transaction"));
        }

        /// <summary>
        /// Raised only for served actions whose SendTransaction is false.
        /// </summary>
        protected void OnSendAction(TransactionGroup group, Transaction transaction)
        {
            EventHandler<PreParserTransactionGroupEventArgs> handler = this.SendEvent;
            handler?.Invoke(this, new PreParserTransactionGroupEventArgs(group, transaction, "Action"));
        }

        #endregion

        #region Methods

        public void ParseTransaction(SicomMessage message)
        {
            // A malformed body throws from XElement.Parse, and nothing here catches it, so neither
            // a transaction nor a group is created.
            XElement body = XElement.Parse(message.BaseMessage.Body, LoadOptions.None);

            Transaction transaction = new Transaction
            {
                Checksum = message.BaseMessage.Checksum,
                RawData = message.BaseMessage.Body,

                Utc = message.BaseMessage.Utc,
                UtcTime = message.BaseMessage.UtcTime,
                LocalTime = message.BaseMessage.LocalTime,
                Location = message.Location,

                RawDataID = message.BaseMessage.ID
            };

            // Each required setter returns false on failure and parsing stops there, leaving
            // whatever status the helper set; the order decides which failure is met first, and
            // the group key below needs the date and number set by these steps.
            if (!this.TransactionHelper.SetTransactionRegister(transaction, message, body))
            {
                return;
            }

            if (!this.TransactionHelper.SetTransactionType(transaction, message, body))
            {
                return;
            }

            if (!this.TransactionHelper.SetTransactionDate(transaction, message, body))
            {
                return;
            }

            if (!this.TransactionHelper.SetTransactionNumber(transaction, message, body))
            {
                return;
            }

            if (!this.TransactionHelper.SetTransactionStatus(transaction, message, body))
            {
                return;
            }

            // The results of these setters are not checked, so a missing employee, product list or
            // reason still lets the transaction reach grouping.
            this.TransactionHelper.SetTransactionEmployee(transaction, message, body);
            this.TransactionHelper.SetTransactionManager(transaction, message, body);
            this.TransactionHelper.SetTransactionProducts(transaction, message, body);
            this.TransactionHelper.SetTransactionDiscounts(transaction, message, body);
            this.TransactionHelper.SetTransactionNet(transaction, message, body);
            this.TransactionHelper.SetTransactionGross(transaction, message, body);
            this.TransactionHelper.SetTransactionReason(transaction, message, body);

            // The date is formatted only down to the hour, so a transaction at 14:05 and another
            // at 14:50 with the same raw number and business day key share one group, while one at
            // 15:01 starts another.
            var idgroup = string.Format("{0:yyyyMMddHH}{1}{2}", transaction.TransactionDate, transaction.NumberRaw, transaction.BusinessDayKey);

            // The group is found by a linear search on ID over message.Groups.
            TransactionGroup group = message.Groups.FirstOrDefault(g => g.ID == idgroup);
            if (group == null)
            {
                group = new TransactionGroup(idgroup);

                // Handlers are attached once, when the group is created; the served branch of the
                // action handler detaches them again.
                group.TransactionChangeAction += this.TransactionGroup_ShowInformation;
                group.TransactionDuplicate += this.TransactionGroup_TransactionDuplicate;

                message.Groups.Add(group);
            }

            // When Add returns false, the whole message is marked as duplicate data, and this
            // method keeps no other reference to the transaction.
            if (!group.Add(transaction))
            {
                // duplicate transaction
                message.BaseMessage.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA;
            }
        }

        /// <summary>
        /// Only traces the raw number; the duplicate status on the message is set in
        /// ParseTransaction, not here.
        /// </summary>
        private void TransactionGroup_TransactionDuplicate(object sender, ParserTransactionDuplicateEventArgs e)
        {
            Transaction transaction = e.Transaction;

            this.logger.Trace($"Duplicate transaction numer={transaction.NumberRaw}");
        }

        /// <summary>
        /// Type patterns are tested from top to bottom and the first match wins, so an action class
        /// that derives from another listed one must stay above its base to reach its own branch;
        /// unlisted actions are ignored.
        /// </summary>
        private void TransactionGroup_ShowInformation(object sender, ParserTransactionActionEventArgs e)
        {
            TransactionAction action = e.Action;

            switch (action)
            {
                case TransactionNewAction newaction:
                    this.logger.Trace($"Transaction numer={newaction.Transaction.NumberRaw}, action={newaction.DisplayAs}");
                    break;
                case TransactionInProgressAction inprogressaction:
                    this.logger.Trace($"Transaction numer={inprogressaction.Transaction.NumberRaw}, action={inprogressaction.DisplayAs}");
                    break;
                case TransactionRecallAction recallAction:
                    this.logger.Trace($"Transaction numer={recallAction.Transaction.NumberRaw}, action={recallAction.DisplayAs}");
                    break;
                case TransactionStoredAction storedAction:
                    this.logger.Trace($"Transaction numer={storedAction.Transaction.NumberRaw}, action={storedAction.DisplayAs}");
                    break;
                case TransactionPaidAction paidaction:
                    {
                        this.logger.Trace($"Transaction numer={paidaction.Transaction.NumberRaw}, action={paidaction.DisplayAs}, Gross={paidaction.Gross}, Duration={paidaction.Duration}");

                        // The cast relies on this handler being attached only to TransactionGroup
                        // instances, as ParseTransaction does.
                        TransactionGroup group = (TransactionGroup)sender;

                        // A paid action forwards the transaction but keeps the group subscribed
                        // and in Groups, so later actions such as served still arrive.
                        this.OnSendTransaction(group, paidaction.Transaction);
                    }
                    break;
                case TransactionServedAction served:
                    {
                        this.logger.Trace($"Transaction numer={served.Transaction.NumberRaw}, action={served.DisplayAs}, Duration={served.Duration}");

                        TransactionGroup group = (TransactionGroup)sender;

                        // Detaching before removal stops all further callbacks from this group, so
                        // no action reaches this handler after it has been served.
                        group.TransactionChangeAction -= this.TransactionGroup_ShowInformation;
                        group.TransactionDuplicate -= this.TransactionGroup_TransactionDuplicate;

                        this.Groups.Remove(group);

                        // SendTransaction picks the label: true sends the transaction as
                        // "Transaction" and false as "Action", both with the same group and
                        // transaction.
                        if (served.SendTransaction)
                        {
                            this.OnSendTransaction(group, served.Transaction);
                        }
                        else
                        {
                            this.OnSendAction(group, served.Transaction);
                        }
                    }
                    break;
                case TransactionTypeAction type:
                    {
                        this.logger.Trace($"Transaction numer={type.Transaction.NumberRaw}, action={type.DisplayAs}, Type={type.Type}");

                        // Type changes are only traced unless flagged; flagged ones go out as
                        // "Transaction" while the group stays subscribed.
                        if (type.SendTransaction)
                        {
                            TransactionGroup group = (TransactionGroup)sender;
                            this.OnSendTransaction(group, type.Transaction);
                        }
                    }
                    break;
                case TransactionEmployeeAction employee:
                    this.logger.Trace($"Transaction numer={employee.Transaction.NumberRaw}, action={employee.DisplayAs}, employee={employee.Employee?.Number}");
                    break;
                case TransactionRegisterAction register:
                    this.logger.Trace($"Transaction numer={register.Transaction.NumberRaw}, action={register.DisplayAs}, register={register.Register?.Number}");
                    break;
                case TransactionManagerAction manager:
                    this.logger.Trace($"Transaction numer={manager.Transaction.NumberRaw}, action={manager.DisplayAs}, manager={manager.Manager?.Number}");
                    break;
                case TransactionMealRemovedAction removed:
                    this.logger.Trace($"Transaction numer={removed.Transaction.NumberRaw}, action={removed.DisplayAs}, meal={removed.Meal.Name}, price={removed.Meal.Price}");
                    break;
                case TransactionMealAddedAction added:
                    this.logger.Trace($"Transaction numer={added.Transaction.NumberRaw}, action={added.DisplayAs}, meal={added.Meal.Name}, price={added.Meal.Price}");
                    break;
                case TransactionProductRemovedAction removed:
                    this.logger.Trace($"Transaction numer={removed.Transaction.NumberRaw}, action={removed.DisplayAs}, product={removed.Product.Name}, price={removed.Product.Price}");
                    break;
                case TransactionProductAddedAction added:
                    this.logger.Trace($"Transaction numer={added.Transaction.NumberRaw}, action={added.DisplayAs}, product={added.Product.Name}, price={added.Product.Price}");
                    break;
                case TransactionQualifierRemovedAction removed:
                    this.logger.Trace($"Transaction numer={removed.Transaction.NumberRaw}, action={removed.DisplayAs}, qualifier={removed.Qualifier.Name}, price={removed.Qualifier.Price}, parent={removed.Parent.Name}");
                    break;
                case TransactionQualifierAddedAction added:
                    this.logger.Trace($"Transaction numer={added.Transaction.NumberRaw}, action={added.DisplayAs}, qualifier={added.Qualifier.Name}, price={added.Qualifier.Price}, parent={added.Parent.Name}");
                    break;
                case TransactionMealIngredientRemovedAction removed:
                    this.logger.Trace($"Transaction numer={removed.Transaction.NumberRaw}, action={removed.DisplayAs}, ingradient={removed.Ingredient.Name}, price={removed.Ingredient.Price}, parent={removed.Meal.Name}");
                    break;
                case TransactionMealIngredientAddedAction added:
                    this.logger.Trace($"Transaction numer={added.Transaction.NumberRaw}, action={added.DisplayAs}, ingradient={added.Ingredient.Name}, price={added.Ingredient.Price}, parent={added.Meal.Name}");
                    break;
                case TransactionSubTotalAction subtotalaction:
                    this.logger.Trace($"Transaction numer={subtotalaction.Transaction.NumberRaw}, action={subtotalaction.DisplayAs}, subtotal={subtotalaction.SubTotal}");
                    break;
                case TransactionReasonAction reasonaction:
                    this.logger.Trace($"Transaction numer={reasonaction.Transaction.NumberRaw}, action={reasonaction.DisplayAs}, reason={reasonaction.Reason}");
                    break;
            }
        }
        #endregion
    }
}
