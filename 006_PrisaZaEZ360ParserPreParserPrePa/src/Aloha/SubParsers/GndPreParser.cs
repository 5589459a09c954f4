/*
 * Builds a sale Transaction from an Aloha GND XML message, adds product names to the message's
 * item and void lists, and appends spy-event data from a matching check to an output element.
 * PreParseTransaction reads the check number and business date from a GChkInfo child when one
 * exists, otherwise from the message root, and takes timestamps and ids from the accompanying
 * Message. CompleteMessageWithDictionary changes the XML in place. ExtendMessageBySpyMessageData
 * finds a check in the repository by number and day and builds an ExtendedSpyData element through
 * the private helpers, which group the check's actions by TransactionType. Failures in date
 * reading and in dictionary completion are logged and not rethrown.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Dictionaries;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers
{
    internal class GndPreParser
    {
        private readonly IAlohaDictionaries _dictionaries;
        private readonly IAlohaRepository _alohaRepository;
        private readonly ILogging _logger = MainLogger.GetLogger;

        public GndPreParser(IAlohaDictionaries dictionaries, IAlohaRepository alohaRepository)
        {
            _dictionaries = dictionaries;
            _alohaRepository = alohaRepository;
        }

        public Transaction PreParseTransaction(
            XElement xmessage,
            Message gndMessage,
            Location location,
            Register register)
        {
            // The number comes from GChkInfo/Checkid first. A missing or blank value falls back to
            // the root Checkid, then to "0". For example, a blank GChkInfo/Checkid with a root
            // Checkid of 17 gives "17".
            var number = (xmessage.Element("GChkInfo")?.Element("Checkid")
                              ?.Value ?? string.Empty);

            if (string.IsNullOrWhiteSpace(number))
            {
                number = xmessage.Element("Checkid")?.Value ?? "0";
            }

            // With no gndMessage, Utc, Checksum and RawDataID are 0 and both times come from the
            // current clock. The null-conditional on LocalTime skips the whole call chain, so
            // gndMessage.Utc is not read when gndMessage is null. Otherwise LocalTime is shifted
            // by Utc minutes: 10:00 with Utc 120 becomes 12:00.
            var transaction = new Transaction
            {
                NumberRaw = number,
                Type = TransactionType.SALE,
                Utc = gndMessage?.Utc ?? 0,
                UtcTime = gndMessage?.UtcTime ?? DateTime.UtcNow,
                LocalTime = gndMessage?.LocalTime.AddMinutes(gndMessage.Utc) ?? DateTime.Now,
                Checksum = gndMessage?.Checksum ?? 0,
                Location = location,
                Register = register,
                TransactionDate = GetTransactionDate(xmessage),
                RawData = xmessage.ToString(),
                RawDataID = gndMessage?.ID ?? 0
            };
            return transaction;
        }

        /// <summary>
        /// Combines a DOB date with an opening time. The time comes from the first GndTurn (hour,
        /// minute and second) when it has children, otherwise from the first GndSale (hour and
        /// minute, second 0). For example, GndSale OpenHour 14 and OpenMin 5 give that day at
        /// 14:05:00. Any exception leaves the result at DateTime.Now.
        /// </summary>
        private DateTime GetTransactionDate(XElement message)
        {
            var gndSale = message.Element("GndSaleList")?.Element("GndSale");
            var gndTurn = message.Element("GndTurnList")?.Element("GndTurn");
            var gChk = message.Element("GChkInfo");
            var result = DateTime.Now;
            try
            {
                var date = new DateTime();

                // GChkInfo is used only when it has child elements; an empty GChkInfo sends the
                // lookup to the root DOB.
                if (gChk != null && gChk.HasElements)
                {
                    DateTime.TryParse(gChk.Element("DOB")?.Value ?? string.Empty, out date);

                }
                else
                {
                    DateTime.TryParse(message.Element("DOB")?.Value ?? string.Empty, out date);
                }

                // A failed TryParse leaves date at its default, so no time is combined and the
                // method returns DateTime.Now.
                if (date != default(DateTime))
                {
                    if (gndTurn != null && gndTurn.HasElements)
                    {
                        var hour = gndTurn.Element("OpenHour")?.Value ?? "0";
                        var minute = gndTurn.Element("OpenMin")?.Value ?? "0";
                        var second = gndTurn.Element("OpenSec")?.Value ?? "0";
                        // A non-numeric value makes int.Parse throw, and an hour such as 25 makes
                        // the constructor throw. Both are caught below, so the method still
                        // returns DateTime.Now.
                        result = new DateTime(date.Year, date.Month, date.Day, int.Parse(hour),
                            int.Parse(minute), int.Parse(second));
                    }
                    else
                    {
                        var hour = gndSale?.Element("OpenHour")?.Value ?? "0";
                        var minute = gndSale?.Element("OpenMin")?.Value ?? "0";
                        result = new DateTime(date.Year, date.Month, date.Day, int.Parse(hour), int.Parse(minute), 0);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error while getting gnd transaction data", ex);
            }
            return result;
        }

        /// <summary>
        /// Mutates the passed message. Lists that are absent or have no children are left
        /// untouched.
        /// </summary>
        public void CompleteMessageWithDictionary(XElement message)
        {
            try
            {
                if (message.Element("GndItemList")?.HasElements ?? false)
                {
                    var items = message.Element("GndItemList");
                    // AddProductsNames adds details to the node it is given and returns that same
                    // node.
                    message.Element("GndItemList")?.ReplaceWith(AddProductsNames(items));
                }

                if (message.Element("GndVoidList")?.HasElements ?? false)
                {
                    var voidItems = message.Element("GndVoidList");
                    message.Element("GndVoidList")?.ReplaceWith(AddProductsNames(voidItems));
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error while completing GND data with data from dictionaries", ex);
            }
        }

        /// <summary>
        /// Appends exactly one ItemDetails element to each child. The child's Item text is matched
        /// against the ItemId attribute of the dictionary's Item entries, and the first match wins.
        /// With no match or no dictionary, every name attribute is an empty string.
        /// </summary>
        XElement AddProductsNames(XElement itemsNode)
        {
            foreach (var item in itemsNode.Elements())
            {
                // The dictionary is re-read for each item, so every item is looked up against the
                // current ItemCategoryXml.
                var itemsDictionary = _dictionaries.ItemCategoryXml?.Elements("Item");

                var itemId = item.Element("Item")?.Value;
                var product = itemsDictionary?.FirstOrDefault(i => i.Attribute("ItemId")?.Value == itemId);

                var itemDetails = new XElement("ItemDetails");
                itemDetails.Add(new XAttribute("ItemShortName", product?.Attribute("ItemShortName")?.Value ?? string.Empty));
                itemDetails.Add(new XAttribute("ItemLongName", product?.Attribute("ItemLongName")?.Value ?? string.Empty));
                itemDetails.Add(new XAttribute("ItemLongName2",
                    product?.Attribute("ItemLongName2")?.Value ?? string.Empty));
                itemDetails.Add(new XAttribute("ItemChitName", product?.Attribute("ItemChitName")?.Value ?? string.Empty));
                item.Add(itemDetails);
            }
            return itemsNode;
        }

        /// <summary>
        /// Matches the first check that has not yet received a GND message, whose CheckID equals
        /// transaction.Number, and whose last modification falls on the same calendar day as the
        /// transaction date. With no match, posoutput is left unchanged.
        /// </summary>
        public void ExtendMessageBySpyMessageData(Transaction transaction, XElement posoutput)
        {
            var check = _alohaRepository.CheckRepository.CheckCollection.FirstOrDefault(c => !c.MessageGndReceived
            && c.CheckID == transaction.Number
            && c.LastModification.Date == transaction.TransactionDate.Date);

            if (check == null)
                return;

            var spyExtended = new XElement("ExtendedSpyData");
            var messages = check.Actions?.OrderBy(a => a?.UtcTime).ToList();

            // ReceivedOn is compared as text. Actions without that attribute give null keys, which
            // sort before any string.
            var firstAction = messages?.OrderBy(a => a.Body?.Attribute("ReceivedOn")?.Value)
                .FirstOrDefault();

            // Takes the APPLY_PAYMENT action with the greatest ReceivedOn text, which is the
            // latest one if the values sort chronologically as strings.
            var applyPayment = messages?.OrderByDescending(a => a.Body?.Attribute("ReceivedOn")?.Value)
                .FirstOrDefault(a => a.TransactionType == "APPLY_PAYMENT");


            if (firstAction != null)
            {
                // The TerminalID attribute is copied as is. When the body has no TerminalID, Add
                // receives null and adds nothing.
                spyExtended.Add(firstAction.Body.Attribute("TerminalID"));
                spyExtended.Add(new XAttribute("FirstActionEventTime",
                    firstAction.Body?.Attribute("EventTime")?.Value ?? ""));

                spyExtended.Add(new XAttribute("FirstActionUtcTime", firstAction.UtcTime));
                spyExtended.Add(new XAttribute("EmployeeID", firstAction.Body?.Attribute("EmployeeID")?.Value ?? ""));
                spyExtended.Add(new XAttribute("EmployeeName",
                    firstAction.Body?.Attribute("EmployeeName")?.Value.Trim() ?? ""));
            }

            if (applyPayment != null)
            {
                spyExtended.Add(new XAttribute("PaymentTimeUtc", applyPayment.UtcTime));
            }

            // Each helper adds its child element even when it has no entries, so the output always
            // has CancelledItems, DeletedPromos, Discounts, Change and AddedItems, in that order.
            CancelledItemsExtension(spyExtended, check);

            CancelledPromosExtenstion(spyExtended, check);

            DiscountsExtension(spyExtended, check);

            ChangeExtension(spyExtended, check);

            ProductsAddedExtension(spyExtended, check);

            posoutput.Add(spyExtended);
        }

        /// <summary>
        /// Serializes every ADD_ITEM action into AddedItems.
        /// </summary>
        private static void ProductsAddedExtension(XElement spyExtended, Check check)
        {
            var addedItemsNode = new XElement("AddedItems");
            var addMessages = check.Actions.Where(a =>
                a.TransactionType == "ADD_ITEM");
            foreach (var item in addMessages)
            {
                addedItemsNode.Add(item.AsXml());
            }
            spyExtended.Add(addedItemsNode);
        }

        /// <summary>
        /// Puts DELETE_PROMO entries first, then DELETE_COMP entries, in a single DeletedPromos
        /// element.
        /// </summary>
        private void CancelledPromosExtenstion(XElement spyExtended, Check check)
        {
            var cancelledPromosNode = new XElement("DeletedPromos");
            var cancelMessages = check.Actions.Where(a =>
                a.TransactionType == "DELETE_PROMO");
            foreach (var prom in cancelMessages)
            {
                cancelledPromosNode.Add(prom.AsXml());
            }

            var cancelledCompNode = check.Actions.Where(a =>
                a.TransactionType == "DELETE_COMP");
            foreach (var comp in cancelledCompNode)
            {
                cancelledPromosNode.Add(comp.AsXml());
            }
            spyExtended.Add(cancelledPromosNode);
        }

        /// <summary>
        /// Collects CANCEL_ITEM and then VOID_ITEM actions into one CancelledItems element.
        /// </summary>
        private static void CancelledItemsExtension(XElement spyExtended, Check check)
        {
            var cancelledNode = new XElement("CancelledItems");
            var cancelMessages = check.Actions.Where(a =>
                a.TransactionType == "CANCEL_ITEM");
            foreach (var cancel in cancelMessages)
            {
                cancelledNode.Add(cancel.AsXml());
            }
            spyExtended.Add(cancelledNode);

            // The void entries still appear in the output, because cancelledNode is the same
            // instance that was already attached to spyExtended.
            var voidMessages = check.Actions.Where(a =>
                a.TransactionType == "VOID_ITEM");
            foreach (var cancel in voidMessages)
            {
                cancelledNode.Add(cancel.AsXml());
            }
        }

        /// <summary>
        /// Collects APPLY_PROMO entries first, then APPLY_COMP entries, into one Discounts element.
        /// </summary>
        private static void DiscountsExtension(XElement spyExtended, Check check)
        {
            var discountsNode = new XElement("Discounts");
            var discountsMessages = check.Actions.Where(a =>
                a.TransactionType == "APPLY_PROMO");
            foreach (var prom in discountsMessages)
            {
                discountsNode.Add(prom.AsXml());
            }

            var discountsCompNode = check.Actions.Where(a =>
                a.TransactionType == "APPLY_COMP");
            foreach (var comp in discountsCompNode)
            {
                discountsNode.Add(comp.AsXml());
            }
            spyExtended.Add(discountsNode);
        }

        /// <summary>
        /// Serializes every CHANGE_DUE action into Change, in the check's action order.
        /// </summary>
        private static void ChangeExtension(XElement spyExtended, Check check)
        {
            var changeNode = new XElement("Change");
            var changeMessages = check.Actions.Where(a =>
                a.TransactionType == "CHANGE_DUE");
            foreach (var change in changeMessages)
            {
                changeNode.Add(change.AsXml());
            }
            spyExtended.Add(changeNode);
        }
    }
}
