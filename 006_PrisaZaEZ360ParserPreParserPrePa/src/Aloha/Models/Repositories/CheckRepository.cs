/*
 * Holds the in-memory queue of checks built from spy messages, together with the checks staged
 * before sending and recent table-transfer records. AddNewCheck builds a check from a message and
 * dates it from the event time, corrected by the local ReceivedOn day. It then records that
 * message through UpdateCheck, which can also apply later messages to an existing check and sets
 * its closed and reopen flags. Periodic calls to CheckForUnfinishedTasks and
 * CheckForGndMissingChecks age checks out, or clear the processed state of closed checks whose GND
 * confirmation has not arrived. ConfirmGndReceive records that confirmation. RemoveDuplicates
 * drops repeated checks whose actions fall within one second of each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Helpers;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories
{
    /// <summary>
    /// Defines the <see cref="CheckRepository" />.
    /// </summary>
    internal class CheckRepository
    {
        /// <summary>
        /// Defines the TimeToProcessInDays, Let's give 3 days until the check forced closing.
        /// </summary>
        private const int TimeToProcessInDays = 3;

        /// <summary>
        /// Defines the GndWaitingTimeInDays, let's give 1 days to receive gnd file.
        /// </summary>
        private const int GndWaitingTimeInDays = 1;

        /// <summary>
        /// Defines the _logger.
        /// </summary>
        private readonly ILogging _logger = MainLogger.GetLogger;

        /// <summary>
        /// Defines the GndExtendedWaitingTimeInDays.
        /// </summary>
        private const int GndExtendedWaitingTimeInDays = 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckRepository"/> class.
        /// </summary>
        public CheckRepository()
        {
            CheckCollection = new List<Check>();
            CheckBeforeSendCollection = new List<Check>();
            TableTransferCollection = new List<TableTransferInfo>();
        }

        /// <summary>
        /// Gets the CheckCollection.
        /// </summary>
        public List<Check> CheckCollection { get; }

        /// <summary>
        /// Gets the CheckBeforeSendCollection.
        /// </summary>
        public List<Check> CheckBeforeSendCollection { get; }

        /// <summary>
        /// Gets the TableTransferCollection.
        /// </summary>
        public List<TableTransferInfo> TableTransferCollection { get; }

        /// <summary>
        /// The AddNewCheck.
        /// </summary>
        /// <param name="message">Defines the message<see cref="SpyMessage"/>.</param>
        /// <param name="checksum">Defines the checksum <see cref="ulong"/>.</param>
        /// <param name="utc">Defines the utc  <see cref="long"/>.</param>
        /// <param name="location">Defines the location<see cref="Location"/>.</param>
        /// <param name="controller">Defines the controller<see cref="Controller"/>.</param>
        /// <param name="register">Defines the register<see cref="Register"/>.</param>
        public void AddNewCheck(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            // A CURRENT_TIME message also counts as closing here; UpdateCheck below recomputes
            // this flag and may reopen the check.
            var checkInstance = new Check
            {
                CheckID = message.CheckID,
                IsCheckClosed = message.TransactionType == "CLOSE_CHECK" || message.TransactionType == "CURRENT_TIME",
                IsProcessed = false,
                LastModification = message.LastActionDate,
                Actions = new List<SpyMessage>(),
                PreviousActions = new List<SpyMessage>(),
                AllPreviousActions = new List<SpyMessage>(),
                Utc = utc,
                Checksum = checksum,
                Location = location,
                Controller = controller,
                Register = register,
                EventCloseOccured = message.TransactionType == "CLOSE_CHECK",
                IsHeader = message.GndEnabled
            };

            // Missing attributes become empty text, which the parsers below treat as unparsable.
            var eventTime = message.Body?.Attribute("EventTime")?.Value ?? string.Empty;
            var receivedOn = message.Body?.Attribute("ReceivedOn")?.Value ?? string.Empty;

            // utc is an offset in minutes added to UTC to get local time; e.g. 12:00 UTC with utc
            // = 120 gives 14:00.
            DateTime messageDate = message.UtcTime.AddMinutes(utc);
            // On failure the out value is DateTime.MinValue and both day corrections below are
            // skipped.
            var isMessageReceivedOnParsed = DateTime.TryParse(receivedOn, out DateTime messageReceivedOn);

            if (isMessageReceivedOnParsed)
            {
                messageReceivedOn = messageReceivedOn.AddMinutes(utc);
            }

            // The returned flag only drives the warning; the date produced is used either way.
            checkInstance.TransactionDate = ModelHelper.ExtractTime(messageDate, eventTime, out var isSuccessfullyParsed);

            if (!isSuccessfullyParsed)
            {
                _logger.Warning($"Error while parsing event time in transaction date generation method: {checkInstance.CheckID}.");
            }

            if (isMessageReceivedOnParsed)
            {
                // When the local received day differs, the date is moved by whole days onto the
                // received date while keeping its time; e.g. received on day 5 at 00:05 with event
                // on day 4 at 23:58 gives day 5 at 23:58.
                if (messageReceivedOn.Day != checkInstance.TransactionDate.Day)
                {
                    checkInstance.TransactionDate = checkInstance.TransactionDate.AddDays((messageReceivedOn.Date - checkInstance.TransactionDate.Date).Days);
                }
                else
                {
                    if (messageReceivedOn < checkInstance.TransactionDate && messageReceivedOn.Day == checkInstance.TransactionDate.Day)
                    {
                        // Both days are equal here, so the offset is always -1: an event timed
                        // after its own receipt is moved to the previous day, e.g. received 08:00
                        // with event 23:30 gives 23:30 on the day before.
                        checkInstance.TransactionDate = checkInstance.TransactionDate.AddDays(messageReceivedOn.Day - checkInstance.TransactionDate.Day - 1);
                    }
                }
            }

            checkInstance.UtcTime = message.UtcTime;
            // Local time is the corrected transaction date, while UtcTime keeps the raw message
            // time.
            checkInstance.LocalTime = checkInstance.TransactionDate;
            // The opening message becomes the first action, and its type sets the closed and
            // reopen flags.
            UpdateCheck(checkInstance, message);


            // An open check with the same id on the same calendar date already exists, so this new
            // instance is dropped and its message is not added to the existing check. Closed
            // checks with that id do not block adding.
            if (CheckCollection.Any(x => x.CheckID == checkInstance.CheckID && x.TransactionDate.Day == checkInstance.TransactionDate.Day && x.TransactionDate.Month == checkInstance.TransactionDate.Month &&
                                         x.TransactionDate.Year == checkInstance.TransactionDate.Year && x.IsCheckClosed == false))
            {
                return;
            }

            CheckCollection.Add(checkInstance);
        }

        /// <summary>
        /// The UpdateCheck.
        /// </summary>
        /// <param name="check">Defines the check<see cref="Check"/>.</param>
        /// <param name="message">Defines the message<see cref="SpyMessage"/>.</param>
        public void UpdateCheck(Check check, SpyMessage message)
        {
            if (check != null)
            {
                // Recomputed on every message, so the latest message type decides whether the
                // check counts as closed.
                check.IsCheckClosed = message.TransactionType == "CLOSE_CHECK" || message.TransactionType == "CURRENT_TIME";
                // Once a CLOSE_CHECK has been seen, the flag stays true even if later messages
                // reopen the check.
                if (!check.EventCloseOccured)
                {
                    check.EventCloseOccured = message.TransactionType == "CLOSE_CHECK";
                }

                if (message.TransactionType == "CURRENT_TIME")
                {
                    // The current message is not in Actions yet, so only earlier actions count:
                    // any TOTAL or APPLY_PAYMENT seen before prevents reopening.
                    check.CanBeReopened =
                        !check.Actions.Any(a => a.TransactionType == "TOTAL" || a.TransactionType == "APPLY_PAYMENT");

                    if (check.CanBeReopened)
                    {
                        check.IsCheckClosed = false;
                    }
                }

                if (message.TransactionType == "CLOSE_CHECK")
                {
                    // A closed check can be reopened only if it had a TOTAL whose Amount text is
                    // exactly "0" and also a MOVE_ITEMS or ADD_ITEM action; IsCheckClosed stays
                    // true here.
                    check.CanBeReopened = check.Actions.Any(a =>
                        a.TransactionType == "TOTAL" && a?.Body?.Attribute("Amount")?.Value == "0") && (check.Actions.Any(a =>
                        a.TransactionType == "MOVE_ITEMS") || check.Actions.Any(a => a.TransactionType == "ADD_ITEM"));
                }

                // The message is appended only after the rules above are evaluated, so those rules
                // never see the message being applied.
                check.Actions.Add(message);
                check.LastModification = message.LastActionDate;
            }
            else
            {
                // A null check leaves the collection untouched; the event is only logged.
                _logger.Warning($"Error while parsing CheckID in UpdateCheck method for checkID: {message.CheckID}.");
            }
        }

        /// <summary>
        /// Check if the unfinished tasks are too old, remove them.
        /// </summary>
        public void CheckForUnfinishedTasks()
        {
            var listOfChecksToRemove = new List<Check>();

            if (CheckCollection.Count != 0)
            {
                foreach (var check in CheckCollection)
                {
                    // Open checks that are not yet processed expire once their last change is at
                    // least 3 calendar days old; e.g. last modified on day 10, removed on a run on
                    // day 13 or later.
                    if (!check.IsCheckClosed && !check.IsProcessed)
                    {
                        if (check.LastModification.Date.AddDays(TimeToProcessInDays) <= DateTime.Now.Date)
                        {
                            listOfChecksToRemove.Add(check);
                        }
                    }

                    // Processed checks, open or closed, use the same 3-day age; closed checks that
                    // are not processed are never removed here.
                    if (check.IsProcessed)
                    {
                        if (check.LastModification.Date.AddDays(TimeToProcessInDays) <= DateTime.Now.Date)
                        {
                            listOfChecksToRemove.Add(check);
                        }
                    }
                }

                // Removal happens after the scan because removing from a List during foreach
                // throws.
                foreach (var check in listOfChecksToRemove)
                {
                    CheckCollection.Remove(check);
                }

                if (listOfChecksToRemove.Count != 0)
                {
                    _logger.Warning($"Removed unfinished tasks (in queue more than 1 day), count: {listOfChecksToRemove.Count}. Current queue: {CheckCollection.Count}.");
                }
            }

            // Table transfers are pruned on every call, even when there are no checks.
            RemoveOldTableTransfers();
        }

        /// <summary>
        /// The CheckForGndMissingChecks.
        /// </summary>
        public void CheckForGndMissingChecks()
        {
            foreach (var check in CheckCollection)
            {
                if (check.ExtendGndWaitingTime)
                {
                    // Closed, processed header checks with no GND confirmation lose their header
                    // and processed flags after 2 days; unlike the cleanup above, this compares
                    // full timestamps.
                    if (DateTime.Now - check.LastModification > TimeSpan.FromDays(GndExtendedWaitingTimeInDays) && check.IsCheckClosed && check.IsProcessed && check.IsHeader && !check.MessageGndReceived)
                    {
                        check.IsHeader = false;
                        check.IsProcessed = false;
                    }
                }
                else
                {
                    // Without the extension the wait is 1 day; e.g. a check last modified 25 hours
                    // ago qualifies, one modified 23 hours ago does not.
                    if (DateTime.Now - check.LastModification > TimeSpan.FromDays(GndWaitingTimeInDays) && check.IsCheckClosed && check.IsProcessed && check.IsHeader && !check.MessageGndReceived)
                    {
                        check.IsHeader = false;
                        check.IsProcessed = false;
                    }
                }
            }
        }

        /// <summary>
        /// The RemoveOldTableTransfers.
        /// </summary>
        private void RemoveOldTableTransfers()
        {
            var listOfTransfersToRemove = new List<TableTransferInfo>();

            if (TableTransferCollection.Count != 0)
            {
                foreach (var transfer in TableTransferCollection)
                {
                    // The yyyyMMdd key is read as a date, so the gap is counted in calendar days
                    // across month and year boundaries. A key that is not a valid date is removed.
                    if (!DateTime.TryParseExact(transfer.BusinessDayKey.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var businessDay) ||
                        (DateTime.Now.Date - businessDay.Date).Days > GndWaitingTimeInDays)
                    {
                        // A key for yesterday gives a gap of 1 and is kept; a key from two days
                        // ago gives 2 and is removed.
                        listOfTransfersToRemove.Add(transfer);
                    }
                }

                foreach (var transfer in listOfTransfersToRemove)
                {
                    TableTransferCollection.Remove(transfer);
                }
            }
        }

        /// <summary>
        /// The TryAddTableTransferInfo.
        /// </summary>
        /// <param name="checkID">Defines the checkID<see cref="long"/>.</param>
        /// <param name="receivedOn">Defines the receivedOn<see cref="DateTime"/>.</param>
        /// <param name="utc">Defines the utc<see cref="long"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool TryAddTableTransferInfo(long checkID, DateTime receivedOn, long utc)
        {
            // A transfer is a duplicate only when both the check id and the exact ReceivedOn
            // match; true means it was added.
            if (!TableTransferCollection.Any(x => x.CheckID == checkID && x.ReceivedOn == receivedOn))
            {
                TableTransferCollection.Add(new TableTransferInfo(checkID, receivedOn, utc));
                return true;
            }

            return false;
        }

        /// <summary>
        /// The ConfirmGndReceive.
        /// </summary>
        /// <param name="checkId">Defines the checkId<see cref="long"/>.</param>
        /// <param name="businessDayKey">Defines the businessDayKey<see cref="int"/>.</param>
        public void ConfirmGndReceive(long checkId, int businessDayKey)
        {
            // The confirmation is recorded only on a check that matches the id and business-day
            // key and is already processed and closed.
            var checkFromCollection = CheckCollection.FirstOrDefault(check => check.CheckID == checkId && check.GetCheckBusinessDayKey() == businessDayKey && check.IsProcessed && check.IsCheckClosed);

            // Every check whose key, computed with an argument of -1, equals the given key gets
            // the longer wait, whether or not a match was found above.
            foreach (var check in CheckCollection.Where(c => c.GetCheckBusinessDayKey(-1) == businessDayKey && !c.ExtendGndWaitingTime))
            {
                check.ExtendGndWaitingTime = true;
            }

            if (checkFromCollection != null)
            {
                checkFromCollection.MessageGndReceived = true;
            }
        }

        /// <summary>
        /// The RemoveDuplicates.
        /// </summary>
        /// <param name="checkCollection">Defines the checkCollection<see cref="List{Check}"/>.</param>
        public void RemoveDuplicates(List<Check> checkCollection = null)
        {
            // A null argument groups this repository's own checks. Groups are formed by CheckID
            // alone, and removals always apply to CheckCollection.
            var duplicatesToCheck = checkCollection?.GroupBy(c => c.CheckID).Where(c => c.Count() > 1) ??
                                   CheckCollection.GroupBy(c => c.CheckID).Where(c => c.Count() > 1);

            foreach (var duplicates in duplicatesToCheck)
            {
                // The first check of each group is kept; only the later ones are candidates for
                // removal.
                var firstCheck = duplicates.FirstOrDefault();
                foreach (var check in duplicates.Skip(1))
                {
                    var firstActionTime = GetReceivedOnTime(check.Actions.FirstOrDefault());
                    // If a check has no actions, its first time is DateTime.MinValue, and the
                    // count comparison below treats it as all within range.
                    var toRemove = check.Actions.Where(a => Math.Abs((GetReceivedOnTime(a) - firstActionTime).TotalSeconds) <= 1).ToList();
                    if (check.Actions.Count == toRemove.Count)
                    {
                        var secondTime = GetReceivedOnTime(firstCheck?.Actions?.LastOrDefault());
                        // A later check is dropped only when all its actions fall within one
                        // second of its first action and the kept check's last action is also
                        // within one second of it; e.g. the kept check's last action at 10:00:00
                        // and the later check's actions at 10:00:00.4 and 10:00:00.9 lead to
                        // removal.
                        if (Math.Abs((secondTime - firstActionTime).TotalSeconds) <= 1)
                        {
                            // Removing while looping works because GroupBy has already buffered
                            // its groups when enumeration started.
                            CheckCollection.Remove(check);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The GetReceivedOnTime.
        /// </summary>
        /// <param name="action">Defines the action<see cref="SpyMessage"/>.</param>
        /// <returns>The <see cref="DateTime"/>.</returns>
        private static DateTime GetReceivedOnTime(SpyMessage action)
        {
            // A null action, missing attribute or unparsable text leaves DateTime.MinValue, so two
            // such actions count as the same time.
            DateTime.TryParse(action?.Body?.Attribute("ReceivedOn")?.Value, out var time);

            return time;
        }
    }
}
