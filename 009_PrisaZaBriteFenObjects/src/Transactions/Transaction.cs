/*
 * Models one parsed point-of-sale transaction: its header values, its product, payment, tax and
 * discount lines, the corrections made to them, and totals derived from those lines on each read.
 * Clone and CloneNegative rebuild the object graph, either exactly or with amounts negated. Both
 * keep per-call dictionaries that map each original item to its copy, so an item referenced from
 * several collections becomes one shared copy rather than several. The two private video offsets
 * are set only through the constructor and feed TextOverlayVideoDateTime.
 */
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Registers;
using PrisaZa.BriteFen.Objects.Splits;
using PrisaZa.BriteFen.Objects.Tables;
using PrisaZa.BriteFen.Objects.Taxes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PrisaZa.BriteFen.Objects.Transactions
{
	/// <summary>
	/// Derived totals such as Tax, Discount and the correction sums are recomputed from the
	/// collections on every read, so adding or removing items changes them at once.
	/// </summary>
	public class Transaction : DBParserObject, IReceiptObject, IPreParserObject, IParserObject, ICloneable
	{
		#region Constructors

		/// <summary>
		/// Creates every collection empty, so a fresh instance never exposes a null collection and
		/// callers can Add straight away.
		/// </summary>
		public Transaction()
		{
			Products = new Collection<ProductItem>();
			Payments = new Collection<PaymentItem>();
			Taxes = new Collection<TaxItem>();
			Discounts = new Collection<DiscountItem>();
			DeletedDiscounts = new Collection<DiscountDeleted>();
			Actions = new Collection<TransactionAction>();
			DeletedProducts = new Collection<ProductDeleted>();
			ProductUpgrades = new Collection<ProductUpgrade>();
			MealChanges = new Collection<MealChange>();
			MealIngredientChanges = new Collection<MealIngredientChange>();
			ProductPropertyChanges = new Collection<ProductPropertyChange>();
			DeletedPayments = new Collection<PaymentDeleted>();
			MNUnknownItems = new Collection<MNUnknownItem>();
			InformationLines = new Collection<string>();
			Tables = new Collection<TableItem>();
		}

		/// <summary>
		/// Chains to the parameterless constructor for the collections, then replaces both offsets,
		/// including the -10 default of the video offset.
		/// </summary>
		public Transaction(int textOverlayVideTimeOffset, int videoTimeOffset) : this()
		{
			_textOverlayVideoTimeOffset = textOverlayVideTimeOffset;
			_videoTimeOffset = videoTimeOffset;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Seconds offset for the text overlay; combined with _videoTimeOffset in
		/// TextOverlayVideoDateTime.
		/// </summary>
		private int _textOverlayVideoTimeOffset;
		/// <summary>
		/// Defaults to -10 when the parameterless constructor is used, so TextOverlayVideoDateTime
		/// is then VideoDateTime plus 10 seconds.
		/// </summary>
		private int _videoTimeOffset = -10;

		#endregion

		#region Properties

		public long OriginalID { get; set; }
		public Transaction Parent { get; set; }
		public Manager Manager { get; set; }
        public TransactionStatus Status { get; set; }
		public TransactionType Type { get; set; }
		public DateTime BusinessDate { get; set; }
		public DateTime TransactionDate { get; set; }
		public DateTime VideoDateTime { get; set; }

		public decimal Net { get; set; }
		public decimal Gross { get; set; }
		/// <summary>
		/// Sum of all tax line amounts; 0 when Taxes is empty.
		/// </summary>
		public decimal Tax => Taxes.Sum(t => t.Amount);

		/// <summary>
		/// True when any discount exists, either transaction-level or on any product including
		/// nested Products reached through Flatten.
		/// </summary>
		public bool IsDiscount => Products.Flatten(x => x.Products).SelectMany(i => i.Discounts).Concat(Discounts).Any();
		/// <summary>
		/// Total of product-level (nested included) and transaction-level discount amounts, kept
		/// within a fixed range.
		/// </summary>
		public decimal Discount
		{
			get
			{
				var result = Products.Flatten(x => x.Products).SelectMany(i => i.Discounts).Concat(Discounts).Sum(d => d.Amount);
				// An out-of-range total is capped at the limit and flags HasWeirdData as a side
				// effect of reading this property.
				if (result > 214748.36M)
				{
					HasWeirdData = true;
					return (214748.36M);
				}

				if (result < -214748.26M)
				{
					HasWeirdData = true;
					return (-214748.26M);
				}

				return (result);
			}
		}

		public string RawData { get; set; }

		public Receipt Receipt { get; set; }

		/// <summary>
		/// The setters are protected, so outside code fills these collections through Add rather
		/// than swapping them.
		/// </summary>
		public ICollection<ProductItem> Products { get; protected set; }
		public ICollection<PaymentItem> Payments { get; protected set; }
		public ICollection<TaxItem> Taxes { get; protected set; }
		public ICollection<DiscountItem> Discounts { get; protected set; }
		public ICollection<TransactionAction> Actions { get; set; }
		public ICollection<ProductDeleted> DeletedProducts { get; protected set; }
		public ICollection<DiscountDeleted> DeletedDiscounts { get; protected set; }
		public ICollection<PaymentDeleted> DeletedPayments { get; protected set; }
		public ICollection<ProductUpgrade> ProductUpgrades { get; protected set; }
		public ICollection<MealChange> MealChanges { get; protected set; }
		public ICollection<MealIngredientChange> MealIngredientChanges { get; protected set; }
		public ICollection<ProductPropertyChange> ProductPropertyChanges { get; protected set; }
		public ICollection<MNUnknownItem> MNUnknownItems { get; protected set; }
		public Table Table { get; set; }
		public ICollection<TableItem> Tables { get; protected set; }
		public ICollection<string> InformationLines { get; protected set; }

		public TransactionSplit Split { get; set; }

		public int Order { get; set; }

		public ulong Checksum { get; set; }
		public long UniqueKey { get; set; }

		public Int16 BusinessTimeKey { get; set; }
		public Int16 BusinessTimeExtKey { get; set; }

		/// <summary>
		/// A VOIDED_REFUND counts as both a refund and a void.
		/// </summary>
		public bool IsRefund => Type == TransactionType.REFUND || Type == TransactionType.VOIDED_REFUND;
		/// <summary>
		/// Any deleted product line marks the transaction as corrected, whatever its correction
		/// type.
		/// </summary>
		public bool IsCorrected => DeletedProducts.Any();
		public bool IsVoid => Type == TransactionType.VOID || Type == TransactionType.VOIDED_REFUND;

		public bool IsCustomerSale => Type == TransactionType.SALE;

		public bool IsSuspicious { get; set; }

		/// <summary>
		/// Share of corrected value in the total handled value, between 0 and 1, and only when
		/// IsSuspicious is set.
		/// </summary>
		public double SuspiciousFactor
		{
			get
			{
				var result = 0D;
				if (IsSuspicious)
				{
					// Absolute values are used so that negative amounts still give a ratio from 0
					// to 1; for example corrections of 20 and Net of 80 give 20 / 100 = 0.2.
					var correctionsAmount = Math.Abs(DeletedProducts.Sum(p => p.Item.Amount));
					var transactionAmount = Math.Abs(Net);
					// Guards against dividing by zero when both amounts are 0, leaving the result
					// at 0.
					if ((correctionsAmount + transactionAmount) != 0)
						result = Convert.ToDouble(correctionsAmount / (correctionsAmount + transactionAmount));
				}

				return (result);
			}
		}

		/// <summary>
		/// Uses the same discount set as IsDiscount but only discounts whose definition is marked
		/// as an employee meal.
		/// </summary>
		public bool IsEmployeeMeal => Products.Flatten(x => x.Products).SelectMany(i => i.Discounts).Concat(Discounts).Any(d => d.Discount.IsEmployeeMeal);

		/// <summary>
		/// Convert.ToInt16 throws OverflowException if the summed quantity falls outside the Int16
		/// range.
		/// </summary>
		public Int16 EmployeeMealCount => Convert.ToInt16(Products.Flatten(x => x.Products).SelectMany(i => i.Discounts).Concat(Discounts).Where(d => d.Discount.IsEmployeeMeal).Sum(d => d.Quantity));
		public decimal EmployeeMealAmount => Products.Flatten(x => x.Products).SelectMany(i => i.Discounts).Concat(Discounts).Where(d => d.Discount.IsEmployeeMeal).Sum(d => d.Amount);

		public bool IsPrePaid { get; set; }
		public bool IsPaidOut { get; set; }

		public string Reason { get; set; }

		public long RawDataID { get; set; }

		public long DefinitionID { get; set; }

		public bool IsSent { get; set; }

		#endregion


		#region Methods

		/// <summary>
		/// Debug text listing key values; reading Discount here can set HasWeirdData.
		/// </summary>
		public override string ToString()
		{
			return (String.Format("[{0}: ID={1}, IsNew={2}, Number={3}, OriginalID={4}, TransactionDate={5}, UtcTime={6}, Status={7}, Gross={8}, Net={9}, Tax={10}, Discount={11}, Products={12}, Payments={13}, Taxes={14}, Discounts={15}]",
				GetType().Name,
				ID,
				IsNew,
                NumberRaw,
				OriginalID,
				TransactionDate,
				UtcTime.ToString("yyyy-MM-dd HH:mm:ss"),
                Status,
				Gross,
				Net,
				Tax,
				Discount,
				Products.Count(),
				Payments.Count(),
				Taxes.Count(),
				Discounts.Count()));
		}

		/// <summary>
		/// Builds a full copy whose item objects are new and belong to the result, while references
		/// such as Parent, Manager, Location, Register and Receipt are shared with the source.
		/// </summary>
		public object Clone()
		{
			// These maps, from original to copy, let an item that appears both in a live
			// collection and in a correction record resolve to a single copy.
			var productsDictionary = new Dictionary<ProductItem, ProductItem>();
			var discountsDictionary = new Dictionary<DiscountItem, DiscountItem>();
			var paymentsDictionary = new Dictionary<PaymentItem, PaymentItem>();

			// The constructor carries the private video offsets across, because they have no
			// setters.
			var result = new Transaction(_textOverlayVideoTimeOffset, _videoTimeOffset)
			{
				BusinessDate = BusinessDate,
				BusinessDayKey = BusinessDayKey,
				BusinessTimeExtKey = BusinessTimeExtKey,
				BusinessTimeKey = BusinessTimeKey,
				Checksum = Checksum,
				DisplayAs = DisplayAs,
				Employee = Employee,
				Gross = Gross,
				HasWeirdData = HasWeirdData,
				ID = ID,
				IsCheckReopened = IsCheckReopened,
				IsMNUnknown = IsMNUnknown,
				IsNew = IsNew,
				IsSent = IsSent,
				IsSuspicious = IsSuspicious,
				LocalTime = LocalTime,
				Location = Location,
				Manager = Manager,
				Name = Name,
				Net = Net,
				NumberRaw = NumberRaw,
				Order = Order,
				OriginalID = OriginalID,
				Parent = Parent,
				RawData = RawData,
				RawDataID = RawDataID,
				Reason = Reason,
				Register = Register,
				Status = Status,
				TransactionDate = TransactionDate,
				TypeCode = TypeCode,
				Type = Type,
				UniqueKey = UniqueKey,
				Utc = Utc,
				UtcTime = UtcTime,
				VideoDateTime = VideoDateTime,
				VoidAmount = VoidAmount,
				DefinitionID = DefinitionID,
				Number = Number,
                Receipt = Receipt
            };
            // Deleted discounts run before Discounts, so a discount that is in both is copied here
            // and then reused from discountsDictionary below.
            foreach (var dd in DeletedDiscounts)
			{
				var cDPRDeletedDiscountItem = new DiscountDeleted()
				{
					ChangeDateTime = dd.ChangeDateTime,
					Order = dd.Order
				};

				DiscountItem cDPDeletedDiscountItem = null;
				// Reuses an existing copy if this discount item was already cloned.
				if (discountsDictionary.ContainsKey(dd.DiscountItem))
				{
					cDPDeletedDiscountItem = discountsDictionary[dd.DiscountItem];
				}
				else
				{
					cDPDeletedDiscountItem = dd.DiscountItem.Clone(result);
					discountsDictionary.Add(dd.DiscountItem, cDPDeletedDiscountItem);
				}

				cDPRDeletedDiscountItem.DiscountItem = cDPDeletedDiscountItem;

				result.DeletedDiscounts.Add(cDPRDeletedDiscountItem);
			}

			foreach (var pd in DeletedPayments)
			{
				var cDPRDeletedPaymentItem = new PaymentDeleted()
				{
					ChangeDateTime = pd.ChangeDateTime,
					Order = pd.Order
				};

				PaymentItem cDPDeletedPaymentItem = null;
				if (paymentsDictionary.ContainsKey(pd.PaymentItem))
				{
					cDPDeletedPaymentItem = paymentsDictionary[pd.PaymentItem];
				}
				else
				{
					cDPDeletedPaymentItem = pd.PaymentItem.Clone(result);
					paymentsDictionary.Add(pd.PaymentItem, cDPDeletedPaymentItem);
				}

				cDPRDeletedPaymentItem.PaymentItem = cDPDeletedPaymentItem;

				result.DeletedPayments.Add(cDPRDeletedPaymentItem);
			}

			// Product copies receive both maps so that their nested products and discounts can
			// resolve to the copies already made.
			foreach (var pd in DeletedProducts)
			{
				var cDPRDeletedItem = new ProductDeleted()
				{
					ChangeDateTime = pd.ChangeDateTime,
					Order = pd.Order
				};

				ProductItem cDPDeletedItem = null;
				if (productsDictionary.ContainsKey(pd.Item))
				{
					cDPDeletedItem = productsDictionary[pd.Item];
				}
				else
				{
					cDPDeletedItem = pd.Item.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(pd.Item, cDPDeletedItem);
				}

				cDPRDeletedItem.Item = cDPDeletedItem;

				result.DeletedProducts.Add(cDPRDeletedItem);
			}

			// Transaction-level discounts, which may already have been copied through
			// DeletedDiscounts.
			foreach (var di in Discounts)
			{
				DiscountItem cDiscountItem = null;
				if (discountsDictionary.ContainsKey(di))
				{
					cDiscountItem = discountsDictionary[di];
				}
				else
				{
					cDiscountItem = di.Clone(result);
					discountsDictionary.Add(di, cDiscountItem);

				}

				result.Discounts.Add(cDiscountItem);
			}

			foreach (var informationLine in InformationLines)
			{
				// String.Copy makes a new string instance with the same text.
				result.InformationLines.Add(String.Copy(informationLine));
			}

			// Each meal change refers to a From and a To product, and each side resolves through
			// productsDictionary so it links to the same copy used elsewhere.
			foreach (var mc in MealChanges)
			{
				var cDPRMealChange = new MealChange()
				{
					ChangeDateTime = mc.ChangeDateTime,
					Order = mc.Order
				};

				ProductItem cDPItemTo = null;
				if (productsDictionary.ContainsKey(mc.To))
				{
					cDPItemTo = productsDictionary[mc.To];
				}
				else
				{
					cDPItemTo = mc.To.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(mc.To, cDPItemTo);
				}
				cDPRMealChange.To = cDPItemTo;

				ProductItem cDPItemFrom = null;
				if (productsDictionary.ContainsKey(mc.From))
				{
					cDPItemFrom = productsDictionary[mc.From];
				}
				else
				{
					cDPItemFrom = mc.From.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(mc.From, cDPItemFrom);
				}
				cDPRMealChange.From = cDPItemFrom;

				result.MealChanges.Add(cDPRMealChange);
			}

			foreach (var mic in MealIngredientChanges)
			{
				var cDPRMealIngredientChange = new MealIngredientChange()
				{
					ChangeDateTime = mic.ChangeDateTime,
					Order = mic.Order
				};

				ProductItem cDPItemTo = null;
				if (productsDictionary.ContainsKey(mic.To))
				{
					cDPItemTo = productsDictionary[mic.To];
				}
				else
				{
					cDPItemTo = mic.To.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(mic.To, cDPItemTo);
				}
				cDPRMealIngredientChange.To = cDPItemTo;

				ProductItem cDPItemFrom = null;
				if (productsDictionary.ContainsKey(mic.From))
				{
					cDPItemFrom = productsDictionary[mic.From];
				}
				else
				{
					cDPItemFrom = mic.From.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(mic.From, cDPItemFrom);
				}
				cDPRMealIngredientChange.From = cDPItemFrom;

				result.MealIngredientChanges.Add(cDPRMealIngredientChange);
			}

			// Unknown items are not tracked in a map, so each gets its own copy.
			foreach (var item in MNUnknownItems)
			{
				result.MNUnknownItems.Add(item.Clone(result));
			}

			// May reuse copies already made for DeletedPayments.
			foreach (var pi in Payments)
			{
				PaymentItem cPaymentItem = null;
				if (paymentsDictionary.ContainsKey(pi))
				{
					cPaymentItem = paymentsDictionary[pi];
				}
				else
				{
					cPaymentItem = pi.Clone(result);
					paymentsDictionary.Add(pi, cPaymentItem);

				}

				result.Payments.Add(cPaymentItem);
			}

			foreach (var ppc in ProductPropertyChanges)
			{
				var cDPRPropertyChange = new ProductPropertyChange()
				{
					ChangeDateTime = ppc.ChangeDateTime,
					Order = ppc.Order
				};

				ProductItem cDPItemTo = null;
				if (productsDictionary.ContainsKey(ppc.To))
				{
					cDPItemTo = productsDictionary[ppc.To];
				}
				else
				{
					cDPItemTo = ppc.To.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(ppc.To, cDPItemTo);
				}
				cDPRPropertyChange.To = cDPItemTo;

				ProductItem cDPItemFrom = null;
				if (productsDictionary.ContainsKey(ppc.From))
				{
					cDPItemFrom = productsDictionary[ppc.From];
				}
				else
				{
					cDPItemFrom = ppc.From.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(ppc.From, cDPItemFrom);
				}
				cDPRPropertyChange.From = cDPItemFrom;

				result.ProductPropertyChanges.Add(cDPRPropertyChange);
			}

			// Live products come after all the change records, so products named in those records
			// are already in the map and are reused rather than cloned twice.
			foreach (var pi in Products)
			{
				ProductItem cProductItem = null;
				if (productsDictionary.ContainsKey(pi))
				{
					cProductItem = productsDictionary[pi];
				}
				else
				{
					cProductItem = pi.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(pi, cProductItem);

				}

				result.Products.Add(cProductItem);
			}

			foreach (var pu in ProductUpgrades)
			{
				var cDPRProductUpgrade = new ProductUpgrade()
				{
					ChangeDateTime = pu.ChangeDateTime,
					Order = pu.Order
				};

				ProductItem cDPItemTo = null;
				if (productsDictionary.ContainsKey(pu.To))
				{
					cDPItemTo = productsDictionary[pu.To];
				}
				else
				{
					cDPItemTo = pu.To.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(pu.To, cDPItemTo);
				}
				cDPRProductUpgrade.To = cDPItemTo;

				ProductItem cDPItemFrom = null;
				if (productsDictionary.ContainsKey(pu.From))
				{
					cDPItemFrom = productsDictionary[pu.From];
				}
				else
				{
					cDPItemFrom = pu.From.Clone(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(pu.From, cDPItemFrom);
				}
				cDPRProductUpgrade.From = cDPItemFrom;

				result.ProductUpgrades.Add(cDPRProductUpgrade);
			}

			// Tax items are copied directly with no map, since no other collection here references
			// them.
			foreach (var ti in Taxes)
			{
				result.Taxes.Add(ti.Clone(result));
			}

			// MessageReferences is set up outside this class; each reference is copied and tied to
			// the result.
			foreach (var messageReference in MessageReferences)
			{
				result.MessageReferences.Add(messageReference.Clone(result));
			}

			return (result);
		}

		/// <summary>
		/// Builds an opposite-sign copy of the transaction, as used when reversing its effect. Only
		/// discounts, information lines, unknown items, payments, products, taxes and message
		/// references are carried over; correction and change records stay empty.
		/// </summary>
		public object CloneNegative()
		{
			var productsDictionary = new Dictionary<ProductItem, ProductItem>();
			var discountsDictionary = new Dictionary<DiscountItem, DiscountItem>();
			var paymentsDictionary = new Dictionary<PaymentItem, PaymentItem>();
			// Gross, Net and VoidAmount are negated in the initializer below; a null VoidAmount
			// stays null under the lifted minus.
			var result = new Transaction(_textOverlayVideoTimeOffset, _videoTimeOffset)
			{
				BusinessDate = BusinessDate,
				BusinessDayKey = BusinessDayKey,
				BusinessTimeExtKey = BusinessTimeExtKey,
				BusinessTimeKey = BusinessTimeKey,
				Checksum = Checksum,
				DisplayAs = DisplayAs,
				Employee = Employee,
				Gross = -Gross,
				HasWeirdData = HasWeirdData,
				ID = ID,
				IsCheckReopened = IsCheckReopened,
				IsMNUnknown = IsMNUnknown,
				IsNew = IsNew,
				IsSent = IsSent,
				IsSuspicious = IsSuspicious,
				LocalTime = LocalTime,
				Location = Location,
				Manager = Manager,
				Name = Name,
				Net = -Net,
				NumberRaw = NumberRaw,
				Order = Order,
				OriginalID = OriginalID,
				Parent = Parent,
				RawData = RawData,
				RawDataID = RawDataID,
				Reason = Reason,
				Register = Register,
				Status = Status,
				TransactionDate = TransactionDate,
				TypeCode = TypeCode,
				Type = Type,
				UniqueKey = UniqueKey,
				Utc = Utc,
				UtcTime = UtcTime,
				VideoDateTime = VideoDateTime,
				VoidAmount = -VoidAmount,
				DefinitionID = DefinitionID,
				Number = Number,
                Receipt = Receipt

            };

			// Each line's own CloneNegative does the negation; the maps still collapse shared
			// items into one copy.
			foreach (var di in Discounts)
			{
				DiscountItem cDiscountItem = null;
				if (discountsDictionary.ContainsKey(di))
				{
					cDiscountItem = discountsDictionary[di];
				}
				else
				{
					cDiscountItem = di.CloneNegative(result);
					discountsDictionary.Add(di, cDiscountItem);

				}

				result.Discounts.Add(cDiscountItem);
			}

			foreach (var informationLine in InformationLines)
			{
				result.InformationLines.Add(String.Copy(informationLine));
			}

			foreach (var item in MNUnknownItems)
			{
				result.MNUnknownItems.Add(item.CloneNegative(result));
			}

			foreach (var pi in Payments)
			{
				PaymentItem cPaymentItem = null;
				if (paymentsDictionary.ContainsKey(pi))
				{
					cPaymentItem = paymentsDictionary[pi];
				}
				else
				{
					cPaymentItem = pi.CloneNegative(result);
					paymentsDictionary.Add(pi, cPaymentItem);

				}

				result.Payments.Add(cPaymentItem);
			}

			foreach (var pi in Products)
			{
				ProductItem cProductItem = null;
				if (productsDictionary.ContainsKey(pi))
				{
					cProductItem = productsDictionary[pi];
				}
				else
				{
					// Gets the same two maps as in Clone, so nested products and discounts resolve
					// to the copies made here.
					cProductItem = pi.CloneNegative(result, productsDictionary, discountsDictionary);
					productsDictionary.Add(pi, cProductItem);

				}

				result.Products.Add(cProductItem);
			}

			foreach (var ti in Taxes)
			{
				result.Taxes.Add(ti.CloneNegative(result));
			}

			// Message references are copied as they are, not negated.
			foreach (var messageReference in MessageReferences)
			{
				result.MessageReferences.Add(messageReference.Clone(result));
			}

			return (result);
		}
		#endregion

		#region Attributes from UI Needed

		public bool IsCheckReopened { get; set; }
		public bool HasWeirdData { get; set; }
		public bool IsMNUnknown { get; set; }

		public string TypeCode { get; set; }



		public decimal? VoidAmount { get; set; }
		#endregion

		#region Canceled or Voided Items

		/// <summary>
		/// Counts deleted products by correction type; the three groups (canceled-or-voided,
		/// canceled, voided) filter on different enum values, so an item is counted in exactly one.
		/// </summary>
		public double CanceledOrVoidedItemsQuantity => (double)DeletedProducts.Where(dp => dp.Item.CorrectionType == PrisaZa.BriteFen.Objects.Products.Enums.CorrectionType.CanceledOrVoided).Sum(dp => dp.Item.Quantity);
		public decimal CanceledOrVoidedItemsAmount => DeletedProducts.Where(dp => dp.Item.CorrectionType == PrisaZa.BriteFen.Objects.Products.Enums.CorrectionType.CanceledOrVoided).Sum(dp => dp.Item.Amount);
		#endregion

		#region Canceled Items

		public double CanceledItemsQuantity => (double)DeletedProducts.Where(dp => dp.Item.CorrectionType == PrisaZa.BriteFen.Objects.Products.Enums.CorrectionType.Canceled).Sum(dp => dp.Item.Quantity);
		public decimal CanceledItemsAmount => DeletedProducts.Where(dp => dp.Item.CorrectionType == PrisaZa.BriteFen.Objects.Products.Enums.CorrectionType.Canceled).Sum(dp => dp.Item.Amount);
		#endregion

		#region Voided Items

		public double VoidedItemsQuantity => (double)DeletedProducts.Where(dp => dp.Item.CorrectionType == PrisaZa.BriteFen.Objects.Products.Enums.CorrectionType.Voided).Sum(dp => dp.Item.Quantity);
		public decimal VoidedItemsAmount => DeletedProducts.Where(dp => dp.Item.CorrectionType == PrisaZa.BriteFen.Objects.Products.Enums.CorrectionType.Voided).Sum(dp => dp.Item.Amount);
		#endregion

		#region Corrected Discounts

		/// <summary>
		/// Covers every deleted discount, with no filter by type.
		/// </summary>
		public double CorrectedDiscountsQuantity => (double)DeletedDiscounts.Sum(dd => dd.DiscountItem.Quantity);
		public decimal CorrectedDiscountsAmount => DeletedDiscounts.Sum(dd => dd.DiscountItem.Amount);
		#endregion

		#region Manual Sales

		/// <summary>
		/// Only top-level products are checked; nested Products are not flattened here.
		/// </summary>
		public double ManualSaleQuantity => (double)Products.Where(x => x.IsManualProduct).Sum(x => x.Quantity);
		public decimal ManualSaleAmount => Products.Where(x => x.IsManualProduct).Sum(x => x.Amount);
		#endregion

		#region Count of payments

		public int ReopensCount { get; set; }
		#endregion

		#region Duration

		/// <summary>
		/// Whole seconds from the earliest action to the first PAID action, or to the latest action
		/// when there is no PAID action; 0 when there are no actions.
		/// </summary>
		public int Duration
		{
			get
			{
				if (Actions.Any())
				{

					// Takes the first action named PAID in collection order; with no match, start
					// is null.
					var start = Actions.FirstOrDefault(a => a.Name == "PAID")?.ActionDateTime;
					var end = Actions?.Min(a => a.ActionDateTime);
					// A missing PAID time, or one equal to DateTime.MinValue, falls back to the
					// latest action; for example actions at 12:00:00 and 12:05:30 with no PAID
					// give 330.
					if (start == default(DateTime) || !start.HasValue)
					{
						start = Actions.Max(a => a.ActionDateTime);
					}
					var diff = start - end;

					// The cast to int drops the fractional part of the seconds.
					return ((int)diff.Value.TotalSeconds);
				}
				else
					return (0);
			}
		}
		#endregion

		/// <summary>
		/// Shifts the video time by the difference of the two offsets; for example a text offset of
		/// 5 and a video offset of -10 add 15 seconds.
		/// </summary>
		public DateTime TextOverlayVideoDateTime => VideoDateTime.AddSeconds(_textOverlayVideoTimeOffset - _videoTimeOffset);
	}
}
