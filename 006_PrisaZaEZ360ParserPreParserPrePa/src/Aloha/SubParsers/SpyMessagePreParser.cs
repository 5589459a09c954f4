/*
 * Routes each Aloha spy-message element into in-memory repositories according to its
 * TransactionType attribute, and sets the message's Status when input is invalid or unsupported.
 * The constructor resolves one register and one controller for the location, and every repository
 * Add call reuses them along with the message's checksum and Utc. Check transactions update an
 * open or reopenable check that has the same CheckID and was modified within six hours, or else
 * create a new check. Table transfers, paid-outs, no-sales and time-clock events go to their own
 * repositories, and employee events are queued as raw messages.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers
{
    internal class SpyMessagePreParser : ISpyMessagePreParser
    {
        private readonly ILogging _logger;
        private readonly IAlohaRepository _alohaRepository;
        private readonly IAlohaXmlParser _alohaXmlParser;
        private readonly Repository _repository;
        private readonly Location _location;
        /// <summary>
        /// Set once in the constructor and passed to each Add call, so every action parsed by this
        /// instance gets the same register and controller.
        /// </summary>
        private Register _register;
        private Controller _controller;

        public SpyMessagePreParser(IAlohaXmlParser alohaXmlParser, ILogging logger, IAlohaRepository alohaAlohaRepository, Repository repository, Location location)
        {
            _alohaXmlParser = alohaXmlParser;
            _logger = logger;
            _repository = repository;
            _alohaRepository = alohaAlohaRepository;
            _location = location;

            SetRegisterController(location);
        }

        /// <summary>
        /// Builds a SpyMessage from the element's attributes, reading a missing CheckID as 0 and a
        /// missing GndEnabled as false; long.Parse and bool.Parse still throw on values that are
        /// present but malformed, and nothing here catches that.
        /// </summary>
        public void Parse(XElement xmlElement, Message message)
        {
            var spyMessage = new SpyMessage
            {
                Body = xmlElement,
                RawDataID = message.ID,
                UtcTime = message.UtcTime,
                CheckID = long.Parse(xmlElement?.Attribute("CheckID")?.Value ?? "0"),
                TransactionType = xmlElement?.Attribute("TransactionType")?.Value ?? string.Empty,
                LastActionDate = message.LocalTime,
                GndEnabled = bool.Parse(xmlElement?.Attribute("GndEnabled")?.Value ?? "false")
            };

            // A missing TransactionType or an unset LocalTime rejects the message before any
            // repository is touched.
            if (string.IsNullOrEmpty(spyMessage.TransactionType) || spyMessage.LastActionDate == default(DateTime))
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                _logger.Error($"Invalid xml (MessageID={message.ID}).");
                return;
            }

            switch (spyMessage.TransactionType)
            {
                // CURRENT_TIME, 61, 62 and the check-level actions all go through check matching
                // in ParseTransaction.
                case "CURRENT_TIME":
                case "61":
                case "62":
                case "ADD_ITEM":
                case "ADJUST_PAYMENT":
                case "APPLY_COMP":
                case "APPLY_PAYMENT":
                case "APPLY_PROMO":
                case "CANCEL_ITEM":
                case "CHANGE_DUE":
                case "CLOSE_CHECK":
                case "DELETE_PAYMENT":
                case "DELETE_PROMO":
                case "DELETE_COMP":
                case "REOPEN_CHECK":
                case "SUBTOTAL":
                case "TAX":
                case "TOTAL":
                case "VOID_ITEM":
                case "MOVE_ITEMS":
                case "REFUND_ITEMS":
                    ParseTransaction(spyMessage, message);
                    break;

                case "TRANSFER_TABLE":
                    // A transfer without a CheckID is dropped with Status left unchanged.
                    if (spyMessage.CheckID == 0)
                        break;

                    // The transfer time is parsed from the message body, while the offset comes
                    // from message.Utc.
                    _alohaRepository.CheckRepository.TryAddTableTransferInfo(spyMessage.CheckID, _alohaXmlParser.ParseBodyDate(spyMessage.Body), message.Utc);
                    break;

                case "PAID_OUT":
                    ParsePaidOut(spyMessage, message);
                    break;

                case "LOG_IN":
                case "LOG_OUT":
                case "BREAK_START":
                case "BREAK_END":
                    // Employee events are only queued and are marked PARSED at once, whereas
                    // CLOCK_IN and CLOCK_OUT leave Status as it is.
                    _alohaRepository.EmployeeEventMessages.Add(message);
                    message.Status = MessageStatus.PARSED;
                    break;

                case "CLOCK_IN":
                case "CLOCK_OUT":
                    ParseTimeClock(spyMessage, message);
                    break;
                case "NO_SALE":
                    ParseNoSale(spyMessage, message);
                    break;
                default:
                    // Unknown types are flagged but not logged.
                    message.Status = MessageStatus.PREPARSER_ERROR_NOT_SUPPORTED_MESSAGE_TYPE;
                    break;
            }
        }

        /// <summary>
        /// Chooses among three paths: match or create by CheckID, attach a gift card reload to an
        /// existing check by TableID, or reject. Any exception in lookup or repository calls is
        /// reported as invalid XML and is not rethrown.
        /// </summary>
        private void ParseTransaction(SpyMessage spyMessage, Message message)
        {
            Check currentCheck;
            if (spyMessage.CheckID != 0)
            {
                try
                {
                    currentCheck = _alohaRepository.CheckRepository.CheckCollection.FirstOrDefault(x =>
                    {
                        // A check qualifies when it is open, closed without a close event, or
                        // reopenable, and the action is at most six hours after its last change.
                        // For example, a 5.5-hour gap matches and a 6.5-hour gap does not; a
                        // negative gap also matches.
                        if (x.CheckID == spyMessage.CheckID && (!x.IsCheckClosed || x.IsCheckClosed && !x.EventCloseOccured || x.CanBeReopened))
                            return (spyMessage.LastActionDate - x.LastModification).TotalHours <= 6;

                        return false;
                    });

                    // CURRENT_TIME never creates a check: its ID is recorded, and it updates a
                    // matching check only if one exists.
                    if (currentCheck == null && spyMessage.TransactionType != "CURRENT_TIME")
                    {
                        _alohaRepository.CheckRepository.AddNewCheck(spyMessage, message?.Checksum ?? 0, message?.Utc ?? 0, _location, _controller, _register);
                    }
                    else
                    {
                        if (spyMessage.TransactionType == "CURRENT_TIME")
                        {
                            _alohaRepository.CurrentTimeEventIds.Add(spyMessage.RawDataID);
                        }

                        if (currentCheck != null)
                        {
                            _alohaRepository.CheckRepository.UpdateCheck(currentCheck, spyMessage);
                        }
                    }
                }
                catch (Exception ex)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                    _logger.Error($"Invalid xml while parsing check (MessageID={message.ID}). Exception details {ex.Message}");
                }
            }
            else if (string.Equals(spyMessage.Body?.Attribute("Description")?.Value, "ReloadGift Card", StringComparison.InvariantCultureIgnoreCase))
            {
                //Reload Gift card logic only deals with existing checks
                try
                {
                    // With no CheckID, a reload is tied to the first eligible check that has any
                    // action with the same TableID, compared case-insensitively.
                    var tableID = spyMessage.Body?.Attribute("TableID")?.Value;
                    currentCheck = _alohaRepository.CheckRepository.CheckCollection.FirstOrDefault(x =>
                    {
                        if (!x.IsCheckClosed || x.IsCheckClosed && !x.EventCloseOccured || x.CanBeReopened)
                        {
                            if ((spyMessage.LastActionDate - x.LastModification).TotalHours <= 6)
                            {
                                // If tableID is null, this matches actions that also lack TableID,
                                // because string.Equals treats two nulls as equal.
                                return x.Actions.Any(a => string.Equals(a.Body?.Attribute("TableID")?.Value, tableID, StringComparison.InvariantCultureIgnoreCase));
                            }
                        }

                        return false;
                    });

                    // When no check matches, the reload is ignored, Status is left untouched and
                    // no check is created.
                    if (currentCheck != null)
                    {
                        _alohaRepository.CheckRepository.UpdateCheck(currentCheck, spyMessage);
                    }
                }
                catch (Exception ex)
                {
                    message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;

                    _logger.Error($"Invalid xml while updating existing check (MessageID={message.ID}). Exception details {ex.Message}");
                }
            }
            else
            {
                // Any other check action without a CheckID is rejected without a log entry.
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
            }
        }

        /// <summary>
        /// A paid-out needs a CheckID and is handed to the cash drop repository.
        /// </summary>
        private void ParsePaidOut(SpyMessage spyMessage, Message message)
        {
            if (spyMessage.CheckID == 0)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                return;
            }

            try
            {
                _alohaRepository.CashDropRepository.AddNewCashDrop(spyMessage, message?.Checksum ?? 0, message?.Utc ?? 0, _location, _controller, _register);
            }
            catch (Exception ex)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                _logger.Error($"Invalid xml while adding new cash drop (MessageID={message.ID}). Exception details {ex.Message}.");
            }
        }

        private void SetRegisterController(Location location)
        {
            // Takes the first register whose controller belongs to this location, or else a new
            // register with Number 1 and ID 1; the controller is fetched separately as the
            // location's controller 1, not from the chosen register.
            _register = _repository.Registers.Values.FirstOrDefault(r => r.Controller.Location.ID == location.ID) ?? new Register { Number = 1, ID = 1 };
            _controller = location.GetController(1);
        }

        /// <summary>
        /// The message is queued with the employee events only when AddNewTimeClock succeeds; on
        /// failure Status is set to invalid XML instead.
        /// </summary>
        private void ParseTimeClock(SpyMessage spyMessage, Message message)
        {
            try
            {
                _alohaRepository.TimeClockRepository.AddNewTimeClock(spyMessage, message?.Checksum ?? 0, message?.Utc ?? 0, _location, _controller, _register);
                _alohaRepository.EmployeeEventMessages.Add(message);
            }
            catch (Exception ex)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                _logger.Error($"Invalid xml while adding new time clock (MessageID={message.ID}). Exception details {ex.Message}.");
            }
        }

        /// <summary>
        /// Applies the same CheckID rule as paid-outs, but hands the action to the no-sale
        /// repository.
        /// </summary>
        private void ParseNoSale(SpyMessage spyMessage, Message message)
        {
            if (spyMessage.CheckID == 0)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                return;
            }

            try
            {
                _alohaRepository.NoSaleRepository.AddNewNoSale(spyMessage, message?.Checksum ?? 0, message?.Utc ?? 0, _location, _controller, _register);
            }
            catch (Exception ex)
            {
                message.Status = MessageStatus.PREPARSER_ERROR_INVALID_XML;
                _logger.Error($"Invalid xml while adding new no sale (MessageID={message.ID}). Exception details {ex.Message}.");
            }
        }
    }
}
