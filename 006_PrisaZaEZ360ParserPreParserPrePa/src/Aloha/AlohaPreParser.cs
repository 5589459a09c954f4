/*
 * Pre-parses batches of raw messages whose bodies are XML, turning them into checks that are held
 * in a shared Aloha repository and then sent on. Parse drops repeated messages by checksum and can
 * feed spy messages to a text overlay processor. It then routes each body, by its root element
 * name, to the spy-message or dictionary sub-parser. After that it patches reopened checks, runs
 * periodic unfinished-task checks, stages checks for sending, sends them and sets message
 * statuses. The constructor gives every sub-parser the same repository, dictionaries and XML
 * parser. Init then replays historical messages before _repositoryLoaded turns on sending.
 */
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Dictionaries;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha
{
    /// <summary>
    /// All the sub-parsers and the sender created here read and write the same _alohaRepository, so
    /// the order of steps in Parse decides what each of them sees.
    /// </summary>
    internal class AlohaPreParser : PreParser
    {
        /// <summary>
        /// Measured in hours: CheckForUnfinishedTasks adds it to the hour of the last run and
        /// compares the result with the current hour.
        /// </summary>
        private const int CheckingForUnfinishedTasksDelay = 2;

        private readonly IAlohaDictionaries _alohaDictionaries;
        private readonly IAlohaRepository _alohaRepository;
        private readonly IDictionaryPreParser _dictionaryPreParser;
        private readonly IAlohaPreParserSender _sender;
        private readonly ILogging _logger;
        private readonly ISpyMessagePreParser _spyMessagePreParser;
        private readonly IAlohaXmlParser _alohaXmlParser;
        private readonly ParserEventModule _parserEventModule;
        private readonly PreParserConfiguration _configuration;
        private readonly ITextOverlayProcessor _textOverlayProcessor;

        /// <summary>
        /// Starts at default(DateTime) and is reset or advanced only inside
        /// CheckForUnfinishedTasks.
        /// </summary>
        private DateTime _lastCheckForUnfinishedTasks;
        /// <summary>
        /// Stays false while Init replays history, so that replay only rebuilds state and neither
        /// sends checks nor changes message statuses.
        /// </summary>
        private bool _repositoryLoaded;

        /// <summary>
        /// Init must run last because it calls Parse, which needs every collaborator built above.
        /// </summary>
        public AlohaPreParser(Repository repository, PreParserConfiguration configuration, long processId) : base(repository, processId)
        {
            _logger = BriteFen.Objects.Logging.MainLogger.GetLogger;
            _configuration = configuration;
            _textOverlayProcessor = new TextOverlayProcessor(_configuration);
            _parserEventModule = ParserEventModule.GetInstance();
            _alohaDictionaries = new AlohaDictionaries(_logger);
            _alohaRepository = new AlohaRepository();
            _alohaXmlParser = new AlohaXmlParser(_logger);
            _spyMessagePreParser = new SpyMessagePreParser(_alohaXmlParser, _logger, _alohaRepository, repository, Location);
            _dictionaryPreParser = new DictionaryPreParser(_alohaDictionaries, _alohaXmlParser, _logger);
            _sender = new AlohaPreParserSender(_logger, _alohaRepository, Location, repository, _alohaDictionaries, _parserEventModule, _alohaXmlParser);
            Init();
        }

        public override ParserType ParserType => ParserType.ALOHA;

        protected override MessageType SupportedMessageTypes => MessageType.ALL;

        /// <summary>
        /// Dictionaries and the repository are loaded before any historical message is parsed, so
        /// the replay starts from the stored state.
        /// </summary>
        private void Init()
        {
            _logger.Information("Loading historical messages into repository");
            _alohaDictionaries.LoadDictionaries();
            _alohaRepository.LoadRepository(_parserEventModule);

            if (_alohaRepository.HistoricalMessages.Any())
            {
                Parse(_alohaRepository.HistoricalMessages);
                // Marking the replayed checks as processed keeps UpdateMessageStatus from treating
                // their actions as still waiting.
                _alohaRepository.CheckRepository.CheckCollection.ForEach(c => c.IsProcessed = true);
                _alohaRepository.ClearRepositoryAfterInit();
            }

            _repositoryLoaded = true;
            _logger.Information("Repository loading finished");
        }

        public override void Parse(IEnumerable<Message> msgs)
        {
            // Materialised once because the list is enumerated by several steps and the statuses
            // set on it are read by later steps.
            var messages = msgs.ToList();
            _logger.Trace("Parser - started parsing messages");
            messages.Where(m => m.Status == MessageStatus.PROCESSING).ForEach(m => m.MessageType = MessageType.ALL);

            // Must run before grouping: GroupActions and the text overlay both skip messages that
            // are marked here as duplicate data.
            FindDuplicates(messages);
            _logger.Trace("Finished checking for duplicates.");

            if (_configuration.EnableLocalLiveTextOverlay || _configuration.EnableLocalHistoricalTextOverlay)
            {
                // The copy is a new list of the same Message objects, so an INVALID_XML status set
                // inside still shows on the original messages.
                PrepareLocalLiveTextOverlay(messages.ToList());
            }

            GroupActions(messages);
            _logger.Trace("Finished grouping actions into collections of the same check id.");
            // Reopen handling works on the CheckCollection that GroupActions has just filled, so
            // the two calls cannot swap places.
            ProcessReopenChecks();
            CheckForUnfinishedTasks();
            _logger.Trace("Finished checking for unfinished tasks.");
            _alohaRepository.CheckRepository.RemoveDuplicates();

            // Checks staged by the previous Parse call are merged with the current collection,
            // passed to RemoveDuplicates, and then the staging list is emptied.
            if (_alohaRepository.CheckRepository.CheckBeforeSendCollection.Any())
            {
                var checks = _alohaRepository.CheckRepository.CheckBeforeSendCollection.Concat(_alohaRepository.CheckRepository.CheckCollection).ToList();
                _alohaRepository.CheckRepository.RemoveDuplicates(checks);
                _alohaRepository.CheckRepository.CheckBeforeSendCollection.Clear();
            }

            // Every current check is staged again, so CheckBeforeSendCollection carries this
            // batch's checks into the next call.
            _alohaRepository.CheckRepository.CheckCollection.ForEach(ch => _alohaRepository.CheckRepository.CheckBeforeSendCollection.Add(ch));

            // During Init this is false, so replayed checks are neither sent nor used to change
            // statuses.
            if (_repositoryLoaded)
            {
                _sender.SendChecks();
                _logger.Trace("Finished sending messages.");
                UpdateMessageStatus(messages);
                _logger.Trace("Finished updating messages status.");
            }
        }

        /// <summary>
        /// Groups messages by checksum and, for each checksum seen n times, marks the first n-1
        /// non-exempt messages as duplicate data. Example: three messages share checksum 42 and
        /// their type is TOTAL, so the first two are marked and the third is kept. The count
        /// includes exempt messages, so if one of the three were exempt, Take(2) would mark both of
        /// the other two.
        /// </summary>
        private void FindDuplicates(List<Message> messages)
        {
            // Messages whose TransactionType attribute is one of these values are never marked as
            // duplicates, whatever their checksum.
            var filter = new List<string>
            {
                "ADD_ITEM",
                "CANCEL_ITEM",
                "VOID_ITEM",
                "61",
                "62",
                "APPLY_PROMO",
                "APPLY_COMP",
                "DELETE_PROMO",
                "APPLY_PAYMENT",
                "DELETE_PAYMENT",
                "ADJUST_PAYMENT",
                "CHANGE_DUE",
                "MOVE_ITEMS"
            };

            var duplicates = messages
                .GroupBy(y => y.Checksum)
                .Where(z => z.Count() > 1)
                .Select(k => new Tuple<ulong, int>(k.Key, k.Count()))
                .ToList();

            if (duplicates.Any())
            {
                foreach (var duplicateMessages in duplicates.Select(i => messages.Where(m => m.Checksum == i.Item1 && !filter.Contains(_alohaXmlParser.ParseBody(m.Body, "TransactionType"))).Take(i.Item2 - 1)))
                {
                    duplicateMessages.ForEach(m => m.Status = MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA);
                }
            }
        }

        private void CheckForUnfinishedTasks()
        {
            // When the day number changes, the timestamp is moved to now without running the
            // checks, so the first run of a new day comes at least two hours after this reset.
            if (_lastCheckForUnfinishedTasks.Day != DateTime.Now.Day)
            {
                _lastCheckForUnfinishedTasks = DateTime.Now;
            }

            // Example: a last run at 09:15 allows the next run at any call from 11:00 on. After a
            // run at 22:30, 22 + 2 = 24 is never reached, so nothing runs until the day change
            // resets the timestamp.
            if (_lastCheckForUnfinishedTasks.Hour + CheckingForUnfinishedTasksDelay <= DateTime.Now.Hour)
            {
                _alohaRepository.CheckRepository.CheckForUnfinishedTasks();
                _alohaRepository.CheckRepository.CheckForGndMissingChecks();
                _lastCheckForUnfinishedTasks = DateTime.Now;
            }
        }

        /// <summary>
        /// Builds a SpyMessage for each non-duplicate message with a SpyMessage root and hands it
        /// to the overlay processor. The try/catch is per message, so one failure is logged and the
        /// loop goes on.
        /// </summary>
        private void PrepareLocalLiveTextOverlay(IEnumerable<Message> messages)
        {
            foreach (var msg in messages.Where(message => message.Status != MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA))
            {
                try
                {
                    var xElements = _alohaXmlParser.ParseBody(msg);
                    if (xElements == null)
                    {
                        continue;
                    }

                    if (xElements.Name.ToString() == "SpyMessage")
                    {
                        var spyMessage = new SpyMessage
                        {
                            Body = xElements,
                            RawDataID = msg.ID,
                            UtcTime = msg.UtcTime,
                            CheckID = long.Parse(xElements?.Attribute("CheckID")?.Value ?? "0"),
                            TransactionType = xElements?.Attribute("TransactionType")?.Value ?? string.Empty,
                            LastActionDate = msg.LocalTime
                        };
                        
                        // A message with no TransactionType or with a default local time is marked
                        // INVALID_XML and skipped.
                        if (string.IsNullOrEmpty(spyMessage.TransactionType) || spyMessage.LastActionDate == default(DateTime))
                        {
                            msg.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                            _logger.Error($"Invalid xml (MessageID={msg.ID}).");
                            continue;
                        }

                        _textOverlayProcessor.ProcessTextOverlay(spyMessage, false);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error($"Processing text overlay error! ({e.Message})");
                }
            }
        }

        /// <summary>
        /// A null body is skipped and its status is left unchanged. Every other message goes to one
        /// handler chosen by its root element name.
        /// </summary>
        private void GroupActions(List<Message> messages)
        {
          foreach (var message in messages.Where(message => message.Status != MessageStatus.PREPARSER_ERROR_DUPLICATE_DATA))
            {
                var xElements = _alohaXmlParser.ParseBody(message);
                if (xElements == null)
                {
                    continue;
                }

                switch (xElements.Name.ToString())
                {
                    case "SpyMessage":
                        _spyMessagePreParser.Parse(xElements, message);
                        break;
                    case "PromotionMessage":
                        _dictionaryPreParser.ParsePromotionMessage(xElements, message);
                        break;
                    case "ItemCategoryMessage":
                        _dictionaryPreParser.ParseCategoryMessage(xElements, message);
                        break;
                    case "TaxDictionaryMessage":
                        _dictionaryPreParser.ParseTaxDictionaryMessage(xElements, message);
                        break;
                    case "GNDData":
                        // GNDData needs no sub-parser here: it is stored in the repository's
                        // GndMessages and marked PARSED at once.
                        _alohaRepository.GndMessages.Add(message);
                        message.Status = MessageStatus.PARSED;
                        break;
                    default:
                        // Any root name not listed above, including well-formed XML, is marked
                        // with the unknown-message-type error.
                        message.Status = MessageStatus.PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE;
                        break;
                }
            }
        }

        private void ProcessReopenChecks()
        {
            // Only closed checks that contain a REOPEN_CHECK action are patched.
            var checks = _alohaRepository.CheckRepository.CheckCollection.Where(x => x.IsCheckClosed && x.Actions.Any(a => a.TransactionType == "REOPEN_CHECK")).ToList();

            // Takes the latest first-reopen date across those checks. Max over nullable dates
            // gives null for an empty list instead of throwing, and the guard below then returns.
            var lastReopenDate = checks.Max(c => c.Actions.FirstOrDefault(a => a.TransactionType == "REOPEN_CHECK")?.LastActionDate);

            if (!lastReopenDate.HasValue || !checks.Any())
            {
                return;
            }

            // Messages returned by the event module for that date are turned into SpyMessages, and
            // those whose body cannot be parsed are dropped.
            var extractedMessages = _parserEventModule.OnReceiveMessages(lastReopenDate.Value).Select(m =>
            {
                var body = _alohaXmlParser.ParseBody(m);
                return new SpyMessage
                {
                    CheckID = long.Parse(body?.Attribute("CheckID")?.Value ?? "0"),
                    LastActionDate = m.LocalTime,
                    LocalTime = m.LocalTime,
                    RawDataID = m.ID,
                    UtcTime = m.UtcTime,
                    TransactionType = body?.Attribute("TransactionType")?.Value ?? string.Empty,
                    Body = body
                };
            }).Where(m => m.Body != null).ToList();

            foreach (var check in checks)
            {
                check.IsCheckReopened = true;

                // Any cancel, void, delete-promo or delete-comp action also flags the check as
                // refunded.
                if (check.Actions.Any(x => x.TransactionType == "CANCEL_ITEM" || x.TransactionType == "VOID_ITEM" || x.TransactionType == "DELETE_PROMO" || x.TransactionType == "DELETE_COMP"))
                {
                    check.IsCheckRefunded = true;
                }

                var reopenAction = check.Actions.FirstOrDefault(x => x.TransactionType == "REOPEN_CHECK");

                // Keeps extracted messages for the same CheckID whose body date is less than 24
                // hours before the reopen. Example: with a reopen at 14:00, a message at 10:00
                // gives 4 hours and is kept, while one at 13:00 the previous day gives 25 hours
                // and is excluded. Messages dated after the reopen give a negative difference and
                // are also kept.
                var missingMessages = extractedMessages.Where(x => x.CheckID == reopenAction?.CheckID && (_alohaXmlParser.ParseBodyDate(reopenAction.Body) - _alohaXmlParser.ParseBodyDate(x.Body)).TotalHours < 24).ToList();
                var deletePromoAction = check.Actions.FirstOrDefault(x => x.TransactionType == "DELETE_PROMO");
                
                if (deletePromoAction != null)
                {
                    // Runs before the totals are collected, and it can remove a matched
                    // APPLY_PROMO from missingMessages, so that message is not added to
                    // AllPreviousActions below.
                    ProcessDeletePromo(reopenAction, deletePromoAction, check, missingMessages);
                }

                #region PreviousActions

                // These stay empty when the earlier messages hold no TOTAL, SUBTOTAL or TAX, so
                // the TryParse chain below fails and the check's amounts are left unchanged.
                var total = string.Empty;
                var subtotal = string.Empty;
                var tax = string.Empty;

                if (missingMessages.Any())
                {
                    foreach (var payment in missingMessages.Where(m => m.TransactionType == "APPLY_PAYMENT"))
                    {
                        check.PreviousActions.Add(payment);
                    }

                    foreach (var changeDue in missingMessages.Where(m => m.TransactionType == "CHANGE_DUE"))
                    {
                        check.PreviousActions.Add(changeDue);
                    }

                    // Only the last TOTAL, SUBTOTAL and TAX before the reopen are kept, because
                    // they hold the amounts the check had when it was closed.
                    var previousTotal = missingMessages.LastOrDefault(z => z.TransactionType == "TOTAL");
                    if (previousTotal != null)
                    {
                        check.PreviousActions.Add(previousTotal);
                        total = previousTotal.Body?.Attribute("Amount")?.Value;
                    }

                    var previousSubTotal = missingMessages.LastOrDefault(z => z?.TransactionType == "SUBTOTAL");
                    if (previousSubTotal != null)
                    {
                        check.PreviousActions.Add(previousSubTotal);
                        subtotal = previousSubTotal?.Body?.Attribute("Amount")?.Value;
                    }

                    var previousTax = missingMessages.LastOrDefault(z => z?.TransactionType == "TAX");
                    if (previousTax != null)
                    {
                        check.PreviousActions.Add(previousTax);
                        tax = previousTax.Body?.Attribute("Amount")?.Value;
                    }

                    // AllPreviousActions collects every earlier message except the types listed in
                    // the switch, which are left out.
                    foreach (var m in missingMessages)
                    {
                        switch (m.TransactionType)
                        {
                            case "BALANCE_DUE":
                            case "ASSIGN_DRAWER":
                            case "AUTHORIZE_PAYMENT":
                            case "ADD_CHECK":
                            case "CHECKOUT":
                            case "DECLINE_PAYMENT":
                            case "PRINT_CHECK":
                            case "PRINT_CHECKOUT":
                            case "REPORT_RAN":
                            case "ORDER_ITEMS":
                            case "OPEN_TABLE_TAB":
                            case "RECALL_CHECK":
                            case "SELECT_ORDER":
                            case "PAID_IN":
                                break;
                            default:
                                check.AllPreviousActions.Add(m);
                                break;
                        }
                    }
                }

                var previousTotalValue = check.Actions?.LastOrDefault(x => x?.TransactionType == "TOTAL")?.Body?.Attribute("Amount")?.Value ?? string.Empty;
                var previousSubtotalValue = check.Actions?.LastOrDefault(x => x?.TransactionType == "SUBTOTAL")?.Body?.Attribute("Amount")?.Value ?? string.Empty;
                var previousTaxValue = check.Actions?.LastOrDefault(x => x?.TransactionType == "TAX")?.Body?.Attribute("Amount")?.Value ?? string.Empty;
                var numer = NumberStyles.Any;
                var cult = CultureInfo.InvariantCulture;

                // All six amounts must parse under the invariant culture, or no amount is
                // rewritten.
                if (decimal.TryParse(total, numer, cult, out var newPreviousActionTotalDec) &&
                    decimal.TryParse(subtotal, numer, cult, out var newPreviousActionSubtotalDec) &&
                    decimal.TryParse(tax, numer, cult, out var newPreviousActionTaxDec) &&
                    decimal.TryParse(previousTotalValue, numer, cult, out var previousTotalDec) &&
                    decimal.TryParse(previousSubtotalValue, numer, cult, out var previousSubtotalDec) &&
                    decimal.TryParse(previousTaxValue, numer, cult, out var previousTaxDec))
                {
                    // The reopened check keeps only the difference. Example: a current TOTAL of
                    // 30.00 and an earlier TOTAL of 25.00 rewrite the TOTAL Amount to 5.00.
                    // SUBTOTAL and TAX are handled the same way.
                    var finalTotal = previousTotalDec - newPreviousActionTotalDec;
                    var finalSubtotal = previousSubtotalDec - newPreviousActionSubtotalDec;
                    var finalTax = previousTaxDec - newPreviousActionTaxDec;

                    check.Actions?.LastOrDefault(x => x?.TransactionType == "TOTAL")?.Body?.SetAttributeValue("Amount", finalTotal.ToString(cult));
                    check.Actions?.LastOrDefault(x => x?.TransactionType == "SUBTOTAL")?.Body?.SetAttributeValue("Amount", finalSubtotal.ToString(cult));
                    check.Actions?.LastOrDefault(x => x?.TransactionType == "TAX")?.Body?.SetAttributeValue("Amount", finalTax.ToString(cult));
                }

                #endregion
            }
        }

        /// <summary>
        /// Turns each DELETE_PROMO on the check into an APPLY_PROMO with the negated amount of the
        /// matching promo. It looks first in an earlier parsed copy of the check and then in
        /// extractedMessages. It then removes that promo from the list it came from, so a second
        /// delete with the same description matches an older promo.
        /// </summary>
        private void ProcessDeletePromo(SpyMessage reopenAction, SpyMessage deletePromoAction, Check check, List<SpyMessage> extractedMessages)
        {
            // Candidate checks have the reopen's CheckID, the same calendar date and at least one
            // action at or before the reopen.
            var parsedCheck = _alohaRepository.CheckRepository?.CheckCollection?
                .Where(x => x?.CheckID == reopenAction?.CheckID && x?.LastModification.Date == reopenAction?.LastActionDate.Date && x.Actions.Any(y => y.LastActionDate <= reopenAction.LastActionDate))
                .ToList();

            var lastParsedActions = parsedCheck?.LastOrDefault(x => x.Actions.Any(y => y.TransactionType == "APPLY_PROMO" && y.LastActionDate < deletePromoAction?.LastActionDate))?.Actions;

            // Copied into a new list, so the removals below do not change the parsed check's own
            // Actions.
            var parsedActions = parsedCheck != null && lastParsedActions != null && parsedCheck.Any() ? new List<SpyMessage>(lastParsedActions) : null;

            foreach (var action in check.Actions.Where(y => y.TransactionType == "DELETE_PROMO"))
            {
                var promoHasBeenFound = false;
                var deletePromoName = action.Body?.Attribute("Description")?.Value.ToUpperInvariant();

                // Matches the Description without regard to case, and only an APPLY_PROMO earlier
                // than this delete.
                var applyPromo = parsedActions?.LastOrDefault(x => x?.TransactionType == "APPLY_PROMO" && string.Equals(x.Body?.Attribute("Description")?.Value, deletePromoName, StringComparison.InvariantCultureIgnoreCase) && x.LastActionDate < action.LastActionDate)?.Body;

                if (applyPromo == null && extractedMessages != null)
                {
                    // The fallback search has no time limit. promoHasBeenFound becomes true
                    // whenever this search runs, even when it finds nothing, and it later chooses
                    // which list the match is removed from.
                    applyPromo = extractedMessages.LastOrDefault(x => x?.TransactionType == "APPLY_PROMO" && string.Equals(x.Body?.Attribute("Description")?.Value, deletePromoName, StringComparison.InvariantCultureIgnoreCase))?.Body;
                    promoHasBeenFound = true;
                }

                if (applyPromo != null)
                {
                    // TransactionTypeID is set to "32" here together with the type name, so the
                    // type name and the ID in the body agree.
                    action.TransactionType = "APPLY_PROMO";
                    action.Body?.SetAttributeValue("TransactionType", "APPLY_PROMO");
                    action.Body?.SetAttributeValue("TransactionTypeID", "32");
                    
                    try
                    {
                        if (decimal.TryParse(applyPromo.Attribute("Amount")?.Value ?? string.Empty, NumberStyles.Any, CultureInfo.InvariantCulture, out var newAmount))
                        {
                            // Example: a matching promo with Amount 5.00 turns the delete into
                            // APPLY_PROMO with Amount -5.00.
                            newAmount *= Decimal.MinusOne;
                            action.Body?.SetAttributeValue("Amount", newAmount.ToString(CultureInfo.InvariantCulture));

                            if (!promoHasBeenFound && parsedActions.Any())
                            {
                                parsedActions.Remove(parsedActions.LastOrDefault(x => x.TransactionType == "APPLY_PROMO" && string.Equals(x.Body?.Attribute("Description")?.Value, deletePromoName, StringComparison.InvariantCultureIgnoreCase) && x.LastActionDate < action.LastActionDate));
                            }
                            else if (extractedMessages != null && extractedMessages.Any())
                            {
                                // extractedMessages is the caller's missingMessages list, so this
                                // removal also keeps the promo out of the check's
                                // AllPreviousActions.
                                extractedMessages.Remove(extractedMessages.LastOrDefault(z => z.TransactionType == "APPLY_PROMO" && string.Equals(z.Body?.Attribute("Description")?.Value, deletePromoName, StringComparison.InvariantCultureIgnoreCase)));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        _logger.Warning("Error while parsing amount in apply promo - refunds.");
                    }
                }
            }
        }

        /// <summary>
        /// Marks every PROCESSING or WAITING message as PARSED first. It then sets WAITING again on
        /// each message whose ID is the RawDataID of an action in a check not yet flagged as
        /// processed.
        /// </summary>
        private void UpdateMessageStatus(List<Message> messages)
        {
            var remainingActions = new List<SpyMessage>();
            messages.Where(m => m.Status == MessageStatus.PROCESSING || m.Status == MessageStatus.WAITING).ForEach(m => m.Status = MessageStatus.PARSED);
            foreach (var check in _alohaRepository.CheckRepository.CheckCollection.Where(check => !check.IsProcessed))
            {
                remainingActions.AddRange(check.Actions);
            }

            if (remainingActions.Count != 0)
            {
                // Messages are linked to actions only through RawDataID, which the spy sub-parsers
                // and ProcessReopenChecks set from Message.ID.
                var messagesStillWaitingIDs = remainingActions.Select(x => x.RawDataID).ToList();
                messages.Where(m => messagesStillWaitingIDs.Contains(m.ID)).ForEach(m => m.Status = MessageStatus.WAITING);
            }
        }
    }
}
