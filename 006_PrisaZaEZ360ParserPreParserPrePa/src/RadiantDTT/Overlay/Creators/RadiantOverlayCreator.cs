/*
 * Builds one overlay text line for a single event and returns it with the event's key, register,
 * transaction number and local time. CreateOverlay runs in two stages over one reused
 * StringBuilder. CreateLineParams writes an event-specific caption through the line creator, and
 * CreateTransactionInfo then appends the transaction and register parameters. Item events also
 * record the products they produce in the packet's RadiantOverlayProducts list. Later remove and
 * cancel events read that list to recover the item's name, so a packet's events must be fed in
 * order.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Creators.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions;
using System;
using System.Linq;
using System.Text;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Creators
{
	class RadiantOverlayCreator : IRadiantOverlayCreator
	{
		/// <summary>
		/// Writes the per-type pieces of the line into the builder it is passed. Item methods also
		/// return a product record for later lookup.
		/// </summary>
		private readonly IRadiantOverlayLineCreator _overlayLineCreator;
		/// <summary>
		/// Shared by every CreateOverlay call and cleared at the start of each one, so a body never
		/// carries text from the previous event.
		/// </summary>
		private readonly StringBuilder _stringBuilder;

		public RadiantOverlayCreator()
		{
			this._overlayLineCreator = new RadiantOverlayLineCreator();
			this._stringBuilder = new StringBuilder();
		}

		public RadiantOverlay CreateOverlay(RadiantEvent radiantEvent, RadiantEventPacket radiantEventPacket)
		{
			_stringBuilder.Clear();

			// Rewrites the event's own message body in place, so anything that reads the message
			// later sees the change. For example, "a,, b" becomes "a b".
			radiantEvent.Message.Body = radiantEvent.Message.Body.Replace(",, ", " ");
			// If any line-creator call throws, the builder is not cleared. Whatever caption text
			// was already appended stays in place and the generic opener follows it.
			try
			{
				CreateLineParams(radiantEvent, radiantEventPacket);
			}
			catch (Exception)
			{
				_overlayLineCreator.CreateLineOpener(radiantEvent, _stringBuilder);
			}

			// Runs after both the normal path and the fallback, so every body ends with the
			// transaction and register parameters.
			CreateTransactionInfo(radiantEvent, radiantEventPacket);

			return new RadiantOverlay()
			{
				Key = radiantEvent.Key,
				RegisterId = radiantEvent.Register.ToString(),
				TransactionId = radiantEvent.Number.ToString(),
				LocalDateTime = radiantEvent.Message.LocalTime,
				Body = _stringBuilder.ToString()
			};
		}

		/// <summary>
		/// Register-level event types get only "T" and the register number. All other types put the
		/// transaction number first, so for transaction 15 on register 3 the order is 15, "T", 3.
		/// </summary>
		private void CreateTransactionInfo(RadiantEvent radiantEvent, RadiantEventPacket radiantEventPacket)
		{
			switch (radiantEvent.EventType)
			{
				case EventType.Loan:
				case EventType.PickUp:
				case EventType.CashBack:
				case EventType.GiftCardCashOut:
				case EventType.CashDrawerClosed:
				case EventType.CashDrawerOpened:
				case EventType.RePrintReceipt:
				case EventType.BreakInfo:
				case EventType.SvcBalanceInquiry:
					_stringBuilder.AddParamToLine("T", false);
					_stringBuilder.AddParamToLine(radiantEvent.Register.ToString());
					break;
				default:
					_stringBuilder.AddParamToLine(radiantEvent.Number.ToString());
					_stringBuilder.AddParamToLine("T", false);
					_stringBuilder.AddParamToLine(radiantEvent.Register.ToString());
					break;
			}
		}

		/// <summary>
		/// Picks the caption for the event type. Each case that prefixes literal text such as
		/// "Modify Item " appends it before calling the line creator, so the prefix comes first in
		/// the body.
		/// </summary>
		private void CreateLineParams(RadiantEvent radiantEvent, RadiantEventPacket radiantEventPacket)
		{
			switch (radiantEvent.EventType)
			{
				case EventType.StartTran:
					_stringBuilder.Append($"Start Transaction ");
					_overlayLineCreator.CreateStartTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.ChangeDest:
					_stringBuilder.Append($"Change Destination ");
					_overlayLineCreator.CreateChangeDestLine(radiantEvent, _stringBuilder);
					break;
				case EventType.AddComboItem:
				case EventType.AddFoodItem:
				case EventType.AddPieceItem:
				case EventType.ComboFlavor:
				case EventType.AddWithoutCondiment:
					// A null result adds no product. Later remove and cancel events will then find
					// no name for that item number.
					var newOverlayItem = _overlayLineCreator.CreateItemLine(radiantEvent, _stringBuilder);
					if (newOverlayItem != null)
						radiantEventPacket.RadiantOverlayProducts.Add(newOverlayItem);
					break;
				case EventType.ModifyComboItem:
				case EventType.ModifyFoodItem:
				case EventType.ModifyCondimentItem:
				case EventType.ModifyFlavor:
					_stringBuilder.Append($"Modify Item ");
					var modifyItem = _overlayLineCreator.CreateItemLine(radiantEvent, _stringBuilder);
					if (modifyItem != null)
						radiantEventPacket.RadiantOverlayProducts.Add(modifyItem);
					break;
				case EventType.RemoveFoodItem:
				case EventType.RemovePieceItem:
				case EventType.RemoveSideItem:
				case EventType.RemoveCondimentItem:
				case EventType.RemoveComboSubItem:
					_stringBuilder.Append($"Remove Item ");
					// Only the item number is read here. The name comes from products recorded by
					// earlier events in the same packet.
					var number = _overlayLineCreator.Create1PartOfRemoveItemLine(radiantEvent);

					// LastOrDefault takes the most recently added product with this number. If no
					// product matches, the body keeps only the "Remove Item " prefix before the
					// transaction info.
					var lastItem = radiantEventPacket.RadiantOverlayProducts.LastOrDefault(x => x.Number == number);
					if (lastItem != null)
						_overlayLineCreator.Create2PartOfRemoveItemLine(radiantEvent, lastItem.Name, _stringBuilder);
					break;
				case EventType.AddSideItemCombo:
				case EventType.AddSideItem:
				case EventType.AddCondimentItem:
					var overlayItem = _overlayLineCreator.CreateSideItemLine(radiantEvent, _stringBuilder);
					if (overlayItem != null)
						radiantEventPacket.RadiantOverlayProducts.Add(overlayItem);
					break;
				case EventType.CancelTran:
					_stringBuilder.Append($"Cancel Transaction ");
					_overlayLineCreator.CreateCollectTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.CancelItem:
					_stringBuilder.Append($"Cancel Item ");
					var cNumber = _overlayLineCreator.Create1PartOfRemoveItemLine(radiantEvent);

					var lastCItem = radiantEventPacket.RadiantOverlayProducts.LastOrDefault(x => x.Number == cNumber);
					if (lastCItem != null)
						_overlayLineCreator.Create2PartOfRemoveItemLine(radiantEvent, lastCItem.Name, _stringBuilder);
					break;
				case EventType.StoreTran:
					_stringBuilder.Append($"Store Transaction ");
					_overlayLineCreator.CreateCollectTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.RecallTran:
					_stringBuilder.Append($"Recall Transaction ");
					_overlayLineCreator.CreateStartTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.TotalTran:
					_overlayLineCreator.CreateTotalLine(radiantEvent, _stringBuilder);
					break;
				case EventType.TenderTran:
					_overlayLineCreator.CreateLineOpener(radiantEvent, _stringBuilder);
					_overlayLineCreator.CreatePaymentLine(radiantEvent, _stringBuilder);
					break;
				case EventType.RegisterClosed:
				case EventType.RegisterOpen:
					_overlayLineCreator.CreateLineOpener(radiantEvent, _stringBuilder);
					_overlayLineCreator.CreateRegisterOperationLine(radiantEvent, _stringBuilder);
					break;
				case EventType.RetrieveRefundTran:
					_stringBuilder.Append($"Retrieve and Refund ");
					_overlayLineCreator.CreateStartTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.ClearTotal:
					_overlayLineCreator.CreateLineOpener(radiantEvent, _stringBuilder);
					_overlayLineCreator.CreateEndTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.RetrieveRefundTranFinal:
					_stringBuilder.Append($"Refund Finalized ");
					_overlayLineCreator.CreateStartTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.RefundSalesTran:
					_stringBuilder.Append($"Refund Sales ");
					_overlayLineCreator.CreateStartTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.ClockIn:
				case EventType.ClockOut:
				case EventType.BreakInfo:
					_overlayLineCreator.CreateLineOpener(radiantEvent, _stringBuilder);
					_overlayLineCreator.CreateTimeClockTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.PaidOut:
				case EventType.CashBack:
				case EventType.PaidIn:
				case EventType.Loan:
				case EventType.PickUp:
				case EventType.GiftCardCashOut:
					_overlayLineCreator.CreateLineOpener(radiantEvent, _stringBuilder);
					_overlayLineCreator.CreateStartTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.AddCoupon:
				case EventType.AddDiscount:
				case EventType.RemoveCoupon:
				case EventType.RemoveDiscount:
				case EventType.AddAutoCombo:
				case EventType.RemoveAutoCombo:
					_overlayLineCreator.CreateLineOpener(radiantEvent, _stringBuilder);
					_overlayLineCreator.CreateMiscLine(radiantEvent, _stringBuilder);
					break;
				case EventType.NoSalesTran:
					_stringBuilder.Append($"No Sale ");
					_overlayLineCreator.CreateStartTranLine(radiantEvent, _stringBuilder);
					break;
				case EventType.CashDrawerOpened:
					_stringBuilder.Append($"Drawer Open ");
					_overlayLineCreator.CreateCashDrawerLine(radiantEvent, _stringBuilder);
					break;
				case EventType.CashDrawerClosed:
					_stringBuilder.Append($"Drawer Close ");
					_overlayLineCreator.CreateCashDrawerLine(radiantEvent, _stringBuilder);
					break;
				case EventType.RePrintReceipt:
					_overlayLineCreator.CreateLineOpener(radiantEvent, _stringBuilder);
					_overlayLineCreator.CreateReprintLine(radiantEvent, _stringBuilder);
					break;
				case EventType.SvcBalanceInquiry:
					_stringBuilder.Append($"Balance Inquiry ");
					_overlayLineCreator.CreateSvcLine(radiantEvent, _stringBuilder);
					break;
				// These types add no caption, so their body holds only what CreateTransactionInfo
				// appends.
				case EventType.MealInfo:
				case EventType.SplitCheck:
					break;
				// Any type not listed above gets the generic opener alone.
				default:
					_overlayLineCreator.CreateLineOpener(radiantEvent, _stringBuilder);
					break;
			}
		}
	}
}
