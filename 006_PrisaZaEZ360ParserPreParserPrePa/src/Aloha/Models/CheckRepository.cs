using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    /// <summary>
    /// A repository responsible for storing incoming checks.
    /// </summary>
    internal class CheckRepository
    {
        /// <summary>
        /// Used in CheckForUnfinishedTasks as a number of calendar days since the last
        /// modification.
        /// </summary>
        private readonly int timeToProcessInDays = 2;
        private readonly ILogging logger = MainLogger.GetLogger;

        /// <summary>
        /// Public constructor for the class.
        /// </summary>
        public CheckRepository()
        {
            CheckCollection = new List<Check>();
        }

        /// <summary>
        /// Holds stored checks.
        /// </summary>
        public List<Check> CheckCollection { get; }

        /// <summary>
        /// Extracts essential data from the message and adds them to the repository.
        /// </summary>
        /// <param name="message">Incoming message.</param>
        /// <param name="checksum"></param>
        /// <param name="utc"></param>
        /// <param name="location"></param>
        /// <param name="controller"></param>
        /// <param name="register"></param>
        public void AddNewCheck(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            // CURRENT_TIME also marks the check as closed at first; UpdateCheck can reopen it.
            var checkInstance = new Check
            {
                CheckID = message.CheckID,
                IsCheckClosed = message.TransactionType == "CLOSE_CHECK" || message.TransactionType == "CURRENT_TIME",
                IsProcessed = false,
                LastModification = message.LastActionDate,
                Actions = new List<SpyMessage>(),
                PreviousActions = new List<SpyMessage>()
            };
            var eventTime = message.Body?.Attribute("EventTime")?.Value ?? string.Empty;
            var eTime = message.Body?.Attribute("ReceivedOn")?.Value ?? string.Empty;
            bool transactionSuccess = false;

            var localTime = message.UtcTime.AddMinutes(utc);
            DateTime parsedETime;
            bool dateParseSucc = DateTime.TryParse(eTime, out parsedETime);
            if (dateParseSucc)
            {
                parsedETime = parsedETime.AddMinutes(utc);
            }

            checkInstance.TransactionDate = Models.Helpers.ModelHelper.ExtractTime(checkInstance.CheckID, localTime, eventTime, out transactionSuccess);
            if (!transactionSuccess)
            {
                logger.Warning("Error while parsing event time in transaction date generation method: " + checkInstance.CheckID.ToString() + ".");
            }

            if (dateParseSucc)
            {
                // When the received day differs, the date is moved by the whole-day gap between
                // the two dates, so across a month end it moves by one day.
                if (parsedETime.Day != checkInstance.TransactionDate.Day)
                {
                    checkInstance.TransactionDate = checkInstance.TransactionDate.AddDays((parsedETime.Date - checkInstance.TransactionDate.Date).Days);
                }
                else if (parsedETime < checkInstance.TransactionDate)
                {
                    if (parsedETime.Day == checkInstance.TransactionDate.Day)
                    {
                        checkInstance.TransactionDate = checkInstance.TransactionDate.AddDays(parsedETime.Day - checkInstance.TransactionDate.Day - 1);
                    }
                }
            }

            checkInstance.EventCloseOccured = message.TransactionType == "CLOSE_CHECK";
            checkInstance.UtcTime = message.UtcTime;
            checkInstance.LocalTime = checkInstance.TransactionDate;

            checkInstance.Checksum = checksum;
            checkInstance.Utc = utc;
            checkInstance.Location = location;
            checkInstance.Controller = controller;
            checkInstance.Register = register;
            // The check is updated before the duplicate test, so its first action is always
            // recorded on the new instance, even if that instance is then discarded.
            UpdateCheck(checkInstance, message);

            // An existing open check with the same ID and the same calendar date blocks the add.
            // That existing entry is not updated with this message.
            if (!CheckCollection.Any(x => x.CheckID == checkInstance.CheckID && x.TransactionDate.Day == checkInstance.TransactionDate.Day &&
                                          x.TransactionDate.Month == checkInstance.TransactionDate.Month &&
                                          x.TransactionDate.Year == checkInstance.TransactionDate.Year && !x.IsCheckClosed))
            {
                CheckCollection.Add(checkInstance);
            }
        }

        /// <summary>
        /// Update the check in repository with new actions that happen on register.
        /// </summary>
        /// <param name="check">Data that we want to update.</param>
        /// <param name="message">Data from xml file.</param>
        public void UpdateCheck(Check check, SpyMessage message)
        {
            if (check != null)
            {
                // Each message overwrites the closed state, so a later non-closing action reopens
                // the check.
                check.IsCheckClosed = message.TransactionType == "CLOSE_CHECK" || message.TransactionType == "CURRENT_TIME";

                // Once a close event is seen, it stays set.
                if (!check.EventCloseOccured)
                {
                    check.EventCloseOccured = message.TransactionType == "CLOSE_CHECK";
                }

                if (message.TransactionType == "CURRENT_TIME")
                {
                    // figure if CURRENT_TIME has reoopend this check
                    check.CanBeReopened = !check.Actions.Any(a => a.TransactionType == "TOTAL" || (a.TransactionType == "APPLY_PAYMENT")); // if this CURRENT_TIME happened *after* a payment AND this check can be reopened
                    if (check.CanBeReopened)
                    {
                        check.IsCheckClosed = false;
                    }
                }

                if (message.TransactionType == "CLOSE_CHECK")
                {
                    // if this check was closed and did not have any payment actions it can be later reopened --> as of 02/09/2019, TransactionDate is irrelevant
                    check.CanBeReopened = check.Actions.Any(a => a.TransactionType == "TOTAL" && a?.Body?.Attribute("Amount")?.Value == "0") &&
                                          (check.Actions.Any(a => a.TransactionType == "MOVE_ITEMS") || check.Actions.Any(a => a.TransactionType == "ADD_ITEM"));
                }

                check.Actions.Add(message);
                check.LastModification = message.LastActionDate;
            }
            else
            {
                logger.Warning("Error while parsing CheckID in UpdateCheck method for checkID: " + message.CheckID.ToString() + ".");
            }
        }

        /// <summary>
        /// Checking for unfinished tasks so we can remove it from queue if it stays unused for long amount of time [2days].
        /// </summary>
        public void CheckForUnfinishedTasks()
        {
            List<Check> itemsToRemove = new List<Check>();

            if (CheckCollection.Count != 0)
            {
                foreach (var item in CheckCollection)
                {
                    if (!item.IsCheckClosed && !item.IsProcessed)
                    {
                        // check added last day of the month ... if newly added session is the first check then it doesn't detect it anyways until after time_to_proccess has passed... 
                        // allow 2 days to pass + explanation above
                        if ((DateTime.Now.Date - item.LastModification.Date).Days >= timeToProcessInDays)
                        {
                            itemsToRemove.Add(item);
                        }
                    }

                    // A processed check is also removed by the same day test, whether or not it is
                    // closed.
                    if (item.IsProcessed)
                    {
                        if ((DateTime.Now.Date - item.LastModification.Date).Days >= timeToProcessInDays)
                        {
                            itemsToRemove.Add(item);
                        }
                    }
                }

                // Removal happens in a second loop because changing the list during the foreach
                // would throw.
                foreach (var item in itemsToRemove)
                {
                    CheckCollection.Remove(item);
                }

                if (itemsToRemove.Count != 0)
                {
                    logger.Warning("Removed unfinished tasks (in queue more than 1 day), count: " + itemsToRemove.Count + ". Current queue: " + CheckCollection.Count + ".");
                }
            }
        }
    }
}
