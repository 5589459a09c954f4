using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Dictionaries;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
	/// <summary>
	/// Check model.
	/// </summary>
	internal class Check : AlohaAction
    {
		/// <summary>
		/// Flag determining if current check items are already added. This field is only needed for parsing and generation transaction of transactions.
		/// </summary>
		bool _areItemsAlreadyAdded;

		/// <summary>
		/// Local logging.
		/// </summary>
		private readonly ILogging _logger = MainLogger.GetLogger;

		/// <summary>
		/// Identifier of the check.
		/// </summary>
		public long CheckID { get; set; }

		/// <summary>
		/// Indicates having check closed or not. Default value is false.
		/// </summary>
		public bool IsCheckClosed { get; set; }

		/// <summary>
		/// Indicates the last date of check's EventType was "Check_Closed"
		/// </summary>
		public DateTime LastModification { get; set; }

		/// <summary>
		/// Transaction date of current check.
		/// </summary>
		public DateTime TransactionDate { get; set; }

		/// <summary>
		/// Flag determining is check changed promotion.
		/// </summary>
		public bool IsPromoChanged { get; set; }

		/// <summary>
		/// Flag determining if is check reopened.
		/// </summary>
		public bool IsCheckReopened { get; set; }

		/// <summary>
		/// Flag determining if is check refunded.
		/// </summary>
		public bool IsCheckRefunded { get; set; }

		/// <summary>
		/// Flag determining wheter or not "CHECK_CLOSE" event occured.
		/// </summary>
		public bool EventCloseOccured { get; set; }

		/// <summary>
		/// Flag determining if a check can be reopened.
		/// </summary>
		public bool CanBeReopened { get; set; }

		/// <summary>
		/// List of raw data messages.
		/// </summary>
		public List<SpyMessage> Actions { get; set; }

		/// <summary>
		/// List of previous raw data messages.
		/// </summary>
		public List<SpyMessage> PreviousActions { get; set; }

		/// <summary>
		/// List of all previous actions.
		/// </summary>
		public List<SpyMessage> AllPreviousActions { get; set; }

		/// <summary>
		/// Indicates having check received with check header or not(should be applied a special value from store description).
		/// This flag is <c><see langword="true"/> when needs to be generated CHECK_OPEN message using a special value from store description, 
		/// otherwise is <see langword="false"/>.</c>
		/// </summary>
		public bool IsHeader { get; set; }

		/// <summary>
		/// Determines when message has been received value already. Prevents from receiving 
		/// <c><see cref="Common.Miscellaneous.Enums.ReceivingMessageType.ExtraPause"/></c> messages when it is receiving value which is already received. Default value is false.
		/// </summary>
		public bool MessageGndReceived { get; set; }

		/// <summary>
		/// Determines when message extend waiting time value has been received. Prevents from receiving 
		/// <c><see cref="Common.Miscellaneous.Enums.ReceivingMessageType.ExtraPause"/></c> messages when it is receiving value which is already received. Default value is false.
		/// </summary>
		public bool ExtendGndWaitingTime { get; set; }

		/// <summary>
		/// Gets raw data XML produced from actions collection. Also adds promotion change, check reopened, check refunded flags.
		/// </summary>
		/// <returns>Rod data XML string.</returns>
		public override string GenerateOutputRawData()
		{
			// Child order is the actions first, then PreviousActions, AllPreviousActions and the
			// five flag elements. PreviousActions and AllPreviousActions must be non-null or
			// ForEach throws.
			var rawData = new XElement("SpyMessages");

			// AsXml adds a UtcTime attribute to each body and returns that same element, so the
			// action bodies are changed when this runs.
			Actions.ForEach(e => rawData.Add(e.AsXml()));

			var previousActionsElement = new XElement("PreviousActions");
			PreviousActions.ForEach(e => previousActionsElement.Add(e.AsXml()));

			var allPreviousActionsElement = new XElement("AllPreviousActions");
			AllPreviousActions.ForEach(apa => allPreviousActionsElement.Add(apa.AsXml()));

			rawData.Add(previousActionsElement);
			rawData.Add(allPreviousActionsElement);

			rawData.Add(new XElement("PromoChange",
				new XAttribute("IsPromoChanged", IsPromoChanged.ToString())
				));

			rawData.Add(new XElement("CheckReopened",
				new XAttribute("IsCheckReopened", IsCheckReopened.ToString())
				));

			rawData.Add(new XElement("CheckRefunded",
				new XAttribute("IsCheckRefunded", IsCheckRefunded.ToString())
				));

			rawData.Add(new XElement("EventCloseOccured",
				new XAttribute("EventCloseOccured", EventCloseOccured.ToString())
				));

			rawData.Add(new XElement("Header",
				new XAttribute("isHeader", IsHeader.ToString())
				));

			return rawData.ToString();
		}
		/// <summary>
		/// Parses check into transaction list. Returns actions which are grouped by DateTime.
		/// </summary>
		/// <returns></returns>
		public List<SpyMessage> ProcessActionsIntoTransaction(IAlohaDictionaries alohaDictionaries)
		{
			var result = new List<SpyMessage> { };
			// A null or empty Actions list returns an empty list, because ParseIntoTransaction
			// calls First() and would throw on an empty list.
			if (Actions != null && Actions.Count != 0)
			{
				result = ParseIntoTransaction(Actions, alohaDictionaries);
			}
			return result;
		}

		/// <summary>
		/// Gets business day key from DB in not acceptable format.
		/// </summary>
		/// <returns></returns>
		public int GetCheckBusinessDayKey()
		{
			// Gives a yyyyMMdd integer, for example 15 March 2024 becomes 20240315.
			return int.Parse(LastModification.ToString("yyyyMMdd"));
		}

		/// <summary>
		/// Reurns key for specified day mod.
		/// </summary>
		/// <param name="mod"></param>
		/// <returns></returns>
		public int GetCheckBusinessDayKey(int mod)
		{
			// mod shifts the day before formatting, so mod = -1 on 1 March 2024 gives 20240229.
			var dayDateTime = LastModification.AddDays(mod);
			return int.Parse(dayDateTime.ToString("yyyyMMdd"));
		}

		/// <summary>
		/// Parses check into transaction list. Returns actions which are grouped by DateTime.
		/// </summary>
		/// <returns></returns>
		private List<SpyMessage> ParseIntoTransaction(List<SpyMessage> actions, IAlohaDictionaries alohaDictionaries)
		{
			var result = new List<SpyMessage>();

			// Starts as the first action, so on the first pass the "previous" action is the
			// current one.
			var lastAction = actions.First();

			for (var i = 0; i < actions.Count; i++)
			{
				var transactionType = actions[i].Body?.Attribute("TransactionType")?.Value ?? string.Empty;

				// Item enrichment and promotion expansion only run when promotion bundles are
				// loaded. Otherwise actions are only filtered.
				if (alohaDictionaries.PromotionBundles != null)
				{
					var description = actions[i].Body?.Attribute("Description")?.Value ?? string.Empty;

					// Mutates the action body in place by appending item and tax attributes.
					if (transactionType == "ADD_ITEM" || transactionType == "CANCEL_ITEM" || transactionType == "VOID_ITEM")
					{
						ExtendMessageWithAdditionalItemInfo(actions[i].Body, alohaDictionaries);
					}

					if (transactionType == "ADD_ITEM" && description == "Items")
					{
						_areItemsAlreadyAdded = true;
					}

					if (transactionType == "APPLY_PROMO")
					{
						// Expanded promotion items are added to result before the APPLY_PROMO
						// action itself is added below.
						ProcessAddPromo(actions[i].Body, lastAction.Body, actions, alohaDictionaries.PromotionBundles, result);
					}
				}

				// Staff clock, paid-out and no-sale events are dropped from the check transaction
				// list.
				if (transactionType != "CLOCK_IN"
				&& transactionType != "CLOCK_OUT"
				&& transactionType != "BREAK_START"
				&& transactionType != "BREAK_END"
				&& transactionType != "PAID_OUT"
				&& transactionType != "NO_SALE"
				)
				{
					result.Add(actions[i]);
				}

				// lastAction must be updated after the promotion handling, so that ProcessAddPromo
				// sees the action just before APPLY_PROMO.
				lastAction = actions[i];
			}

			_logger.Trace($"PreParsing completed. Content: {result.Count} elements.");
			return result;
		}

		/// <summary>
		/// Expands an applied promotion into one ADD_ITEM per bundle product, unless the items are
		/// already in the check. It always resets _areItemsAlreadyAdded on exit, so that flag lasts
		/// for only one promotion.
		/// </summary>
		private void ProcessAddPromo(XElement action, XElement lastAction, List<SpyMessage> actions, List<PromotionBundle> promotionBundles, List<SpyMessage> result)
		{
			var xActions = actions.Select(x => x.Body).ToList();
			if (lastAction?.Attribute("TransactionType")?.Value == "DELETE_PROMO")
			{
				// Searches back from the DELETE_PROMO for at most two actions. Each action type
				// starting with "6" or "7" widens the window by one and is skipped.
				var defaultIndexOfMissingItem = 2;
				//indexes of missing item, 1=extra(transfer), 2=cancel; 
				var isFinished = false;

				var promotionFound = false;
				for (var i = 1; i < defaultIndexOfMissingItem + 1; i++)
				{
					// IndexOf uses reference equality on XElement, so lastAction must be a body
					// taken from the same actions list.
					var lastItemIndex = xActions.IndexOf(lastAction) - i;
					if (lastItemIndex < 0)// out of list of actions
						break;

					var element = actions.ElementAt(xActions.IndexOf(lastAction) - i);
					var elementTransactionType = element.Body?.Attribute("TransactionType")?.Value ?? string.Empty;

					if (elementTransactionType.StartsWith("6") || elementTransactionType.StartsWith("7"))
					{
						defaultIndexOfMissingItem++;
						continue;
					}
					// A promotion change means a CANCEL_ITEM was found and then an ADD_ITEM
					// further back. The scan walks backwards, so that is an ADD_ITEM that comes
					// before the cancel in the list.
					if (elementTransactionType == "ADD_ITEM" && isFinished)
					{
						promotionFound = true;
						break;
					}
					if (elementTransactionType == "CANCEL_ITEM")
					{
						isFinished = true;
					}
				}
				if (promotionFound)
				{
					IsPromoChanged = true;
					_areItemsAlreadyAdded = true;
					_logger.Warning(
						$"Promotion change found for transaction at CheckID = {action?.Attribute("CheckID")?.Value ?? string.Empty} and EventTime = {action?.Attribute("EventTime")?.Value ?? string.Empty}.");
				}
			}
			if (!_areItemsAlreadyAdded)
			{
				var promoName = action?.Attribute("Description")?.Value ?? string.Empty;
				var multiplierX = 1;// we add one message with x1 amount, when promotion is X2, we add two, so field Quantity will be proper for discount calculating (unknown module)
				// A name starting with "2 for" adds each bundle item twice. For example, a bundle
				// of 3 products yields 6 messages.
				if (promoName.StartsWith("2 for"))
				{
					multiplierX = 2;
				}
				var bundle = promotionBundles.FirstOrDefault(
					x => string.Equals(x.PromotionName, promoName, StringComparison.InvariantCultureIgnoreCase));
				var spyAction = actions.FirstOrDefault(x => x.Body == action);

				if (bundle != null)
				{
					foreach (var itemInPromotion in bundle.ProductsInPromotion)
					{
						// Copies the APPLY_PROMO element so that the original action is left
						// unchanged.
						var itemInPromotionAction = new XElement(action);
						itemInPromotionAction.SetAttributeValue("TransactionType", "ADD_ITEM");
						itemInPromotionAction.SetAttributeValue("TransactionTypeID", "8");
						itemInPromotionAction.SetAttributeValue("Quantity", "1"); // for all promotions
						itemInPromotionAction.SetAttributeValue("Description", itemInPromotion.Name);
						itemInPromotionAction.SetAttributeValue("Amount", itemInPromotion.DisplayAs);
						// Add, not SetAttributeValue, is used here, so this throws if the copied
						// element already has ItemId or ItemName.
						itemInPromotionAction.Add(new XAttribute("ItemId", itemInPromotion.PLU));
						itemInPromotionAction.Add(new XAttribute("ItemName", itemInPromotion.Name));
						var newSpyMessage = new SpyMessage
						{
							Body = itemInPromotionAction,
							CheckID = long.Parse(itemInPromotionAction.Attribute("CheckID")?.Value),
							RawDataID = -1,
							TransactionType = itemInPromotionAction?.Attribute("TransactionType")?.Value ?? string.Empty,
							LastActionDate = actions.ElementAt(actions.IndexOf(spyAction)).LastActionDate,
							UtcTime = actions.ElementAt(actions.IndexOf(spyAction)).UtcTime
						};

						for (var i = 0; i < multiplierX; i++)
						{
							// The same SpyMessage instance is added multiple times, not copies of
							// it.
							result.Add(newSpyMessage);
						}
					}
					_logger.Warning($"Promotion added {promoName} and EventTime = {action?.Attribute("EventTime")?.Value ?? string.Empty}. Added new events that add proper products for promotion");
				}
				else
				{
					_logger.Warning($"Not found bundle: {promoName} in bundle collection for action's CheckID: {action?.Attribute("CheckID")?.Value ?? string.Empty}.");
				}
			}
			_areItemsAlreadyAdded = false;
		}

		/// <summary>
		/// Adds item id, names and tax to an item action. The attributes are added with Add, so
		/// calling this twice on the same body throws on duplicate names.
		/// </summary>
		static void ExtendMessageWithAdditionalItemInfo(XElement action, IAlohaDictionaries alohaDictionaries)
		{
			if (alohaDictionaries.ItemCategoryXml != null)
			{
				action.Add(new XAttribute("ItemId", string.Empty));
				action.Add(new XAttribute("ItemShortName", string.Empty));
				action.Add(new XAttribute("ItemLongName", string.Empty));
				action.Add(new XAttribute("ItemLongName2", string.Empty));
				action.Add(new XAttribute("ItemChitName", string.Empty));
				action.Add(new XAttribute("Tax", "0"));

				// Matches the action Description against any of the four item name attributes and
				// takes the first definition that matches.
				var matchingItemDefinitionElement = alohaDictionaries.ItemCategoryXml.Elements().FirstOrDefault(e =>
					e.Attribute("ItemShortName")?.Value == action.Attribute("Description")?.Value ||
					e.Attribute("ItemLongName")?.Value == action.Attribute("Description")?.Value ||
					e.Attribute("ItemLongName2")?.Value == action.Attribute("Description")?.Value ||
					e.Attribute("ItemChitName")?.Value == action.Attribute("Description")?.Value);

				var itemId = matchingItemDefinitionElement?.Attribute("ItemId")?.Value ?? string.Empty;
				var itemShortName = matchingItemDefinitionElement?.Attribute("ItemShortName")?.Value ?? string.Empty;
				var itemLongName = matchingItemDefinitionElement?.Attribute("ItemLongName")?.Value ?? string.Empty;
				var itemLongName2 = matchingItemDefinitionElement?.Attribute("ItemLongName2")?.Value ?? string.Empty;
				var itemChitName = matchingItemDefinitionElement?.Attribute("ItemChitName")?.Value ?? string.Empty;
				action.SetAttributeValue("ItemId", itemId);
				action.SetAttributeValue("ItemShortName", itemShortName);
				action.SetAttributeValue("ItemLongName", itemLongName);
				action.SetAttributeValue("ItemLongName2", itemLongName2);
				action.SetAttributeValue("ItemChitName", itemChitName);

				// Items without a match fall back to tax id "0" and keep Tax at "0" unless a tax
				// entry with id "0" exists.
				var taxId = matchingItemDefinitionElement?.Attribute("ItemTaxId")?.Value ?? "0";
				var matchingTaxInformation = alohaDictionaries.TaxInformationList.FirstOrDefault(x => x.TaxId == taxId);

				if (matchingTaxInformation != null)
				{
					if (decimal.TryParse(action.Attribute("Amount")?.Value ?? "0", System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var itemPrice))
					{
						// Tax equals the amount times the rate, for example 4.50 × 0.08 = 0.36.
						// TaxInformationList must be non-null here.
						var tax = itemPrice * matchingTaxInformation.TaxRate;
						action.SetAttributeValue("Tax", tax.ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
				}
			}
			else
			{
				var productsInPromotions = alohaDictionaries.PromotionBundles.Select(x => x.ProductsInPromotion).ToList();
				var uniqueProductsInPromotions = new List<Product>();
				// Removes duplicate bundle products by PLU and keeps the first occurrence.
				foreach (var itemInPromotion in productsInPromotions)
				{
					foreach (var itemInPromotions in itemInPromotion)
					{
						if (uniqueProductsInPromotions.All(x => x.PLU != itemInPromotions.PLU))
						{
							uniqueProductsInPromotions.Add(itemInPromotions);
						}
					}
				}

				action.Add(new XAttribute("ItemId", string.Empty));
				action.Add(new XAttribute("ItemShortName", string.Empty));
				action.Add(new XAttribute("ItemLongName", string.Empty));
				action.Add(new XAttribute("ItemLongName2", string.Empty));
				action.Add(new XAttribute("ItemChitName", string.Empty));
				action.Add(new XAttribute("ItemName", string.Empty));
				action.Add(new XAttribute("Tax", "0"));

				// Takes the first unique product whose name matches the action Description.
				// Items without a match keep the empty values.
				foreach (var product in uniqueProductsInPromotions.Where(p =>
					p.Name == action.Attribute("Description")?.Value ||
					p.ShortName == action.Attribute("Description")?.Value ||
					p.LongName == action.Attribute("Description")?.Value).Take(1))
				{
					action.SetAttributeValue("ItemId", product?.PLU ?? "0");
					action.SetAttributeValue("ItemShortName", product?.ShortName ?? "0");
					action.SetAttributeValue("ItemLongName", product?.LongName ?? "0");
					action.SetAttributeValue("ItemLongName2", string.Empty);
					action.SetAttributeValue("ItemChitName", string.Empty);
					action.SetAttributeValue("ItemName", product?.Name ?? "0");
				}
			}
		}
    }
}
