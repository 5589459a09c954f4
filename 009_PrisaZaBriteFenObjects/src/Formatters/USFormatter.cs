/*
 * Turns receipt objects and totals into fixed-width text lines for a printer, using en-US number
 * formatting. Callers pass the formatter as an IFormatProvider. GetFormat hands it back as the
 * ICustomFormatter, so composite formatting routes each argument into Format. Format picks a
 * renderer by the argument's runtime type, or by the format keyword for plain decimal totals. Most
 * renderers share one alignment scheme: a left-hand name, space padding, then a right-aligned
 * value, cut or overridden so the line fits LineLength. The constructor fixes LineLength and
 * UseBrackets, and every method only reads them, so one instance gives the same output on each
 * call.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Reports.Items;

namespace PrisaZa.BriteFen.Objects.Formatters
{
	/// <summary>
	/// Format string:
	/// {0:SUBTOTAL} Pattern: "SUBTOTAL:___/;___($/)" 
	/// {0:TAX} Pattern: "TAX:___/;___($/)" 
	/// {0:TOTAL} Pattern: "TOTAL:___/;___($/)" 
	/// {0:CHANGE} Pattern: "CHANGE:___/;___($/)" 
	/// {0:TIP} Pattern: "TIP:___/;___($/)" 
	/// </summary>
	public class USFormatter : Formatter
	{
		/// <summary>
		/// The leading space keeps the quantity apart from a name that fills the line up to it; for
		/// quantity 2 and price 5.99 this gives " 2 x $5.99", which is 10 characters.
		/// </summary>
		const string PRODUCT_ITEM_PATTERN = " {0} x {1:$#,0.00}";
		/// <summary>
		/// The two sections split positive and negative values: 5.99 becomes "x $5.99 " with a
		/// trailing space, and -5.99 becomes "x($5.99)". The last digit then sits in the same
		/// column whatever the sign.
		/// </summary>
		const string PRODUCT_ITEM_PATTERN_WITH_BRACKETS = " {0} {1:x $#,0.00 ;x($#,0.00)}";
		const string PAYMENT_ITEM_PATTERN = "{0:$#,0.00}";
		const string PAYMENT_ITEM_PATTERN_WITH_BRACKETS = "{0:$#,0.00 ;($#,0.00)}";
		const string DISCOUNT_PATTERN = "{0:$#,0.00}";
		const string DISCOUNT_PATTERN_WITH_BRACKETS = "{0:$#,0.00 ;($#,0.00)}";
		const string CURRENCY_PATTERN = "{0:$#,0.00}";
		const string CURRENCY_PATTERN_WITH_BRACKETS = "{0:$#,0.00 ;($#,0.00)}";
		/// <summary>
		/// Gives old and new prices side by side, for example "($3.50 &gt; $4.00)".
		/// QUANTITY_CHANGE_PATTERN below does the same for quantities, dropping trailing zeros, so
		/// 1.50 becomes "1.5".
		/// </summary>
		const string PRICE_CHANGE_PATTERN = "({0:$#,0.00} > {1:$#,0.00})";
		const string QUANTITY_CHANGE_PATTERN = "({0:0.##} > {1:0.##})";
		const string SUFFIX = "...";
		const string PREFIX = ">";
		const string PREFIXx2 = ">>";
		/// <summary>
		/// Must match the length of SUFFIX, because the truncation arithmetic in the line builders
		/// reserves exactly this many characters for the appended "...".
		/// </summary>
		const int SUFFIX_LENGTH = 3;
		#region Fields

		/// <summary>
		/// Pinning en-US makes "," the group separator and "." the decimal point whatever the
		/// machine's culture. The "$" in the patterns is literal text, so it does not depend on
		/// culture.
		/// </summary>
		readonly CultureInfo culture = CultureInfo.GetCultureInfo("en-US");

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Defaults to a 50-character line without bracketed negatives.
		/// </summary>
		public USFormatter() : this(50, false) { }
		
		public USFormatter(int lineLength) : this(lineLength, false) { }
		
		public USFormatter(int lineLength, bool useBrackets)
		{
			// A width below 1 is rejected, so the padding and truncation arithmetic below always
			// has a positive target width.
			if (lineLength < 1)
			{
				// The single-string constructor of ArgumentOutOfRangeException treats this text as
				// the parameter name, not as the message.
				throw new ArgumentOutOfRangeException(string.Format("parameter: {0}, value: {1}", nameof(lineLength), lineLength));
			}

			LineLength = lineLength;
			UseBrackets = useBrackets;
		}

		#endregion // Constructors

		#region Getters / Setters

		public int LineLength { get; }

		public bool UseBrackets { get; }

		#endregion Getters / Setters

		/// <summary>
		/// Composite formatting asks for an ICustomFormatter and then calls Format on the returned
		/// object; any other service type gets null.
		/// </summary>
		public override object GetFormat(Type formatType)
		{
			return formatType == typeof(ICustomFormatter) ? this : (object)null;
		}

		public override string Format(string format, object arg, IFormatProvider formatProvider)
		{
			// Type patterns are tried in order and the first match wins, so a type deriving from
			// one listed earlier is handled by that earlier case. A matched type ignores the
			// format string entirely.
			switch (arg)
			{
				case ProductItem pi:
					return GetProductItemString(pi);			
				case PaymentItem pai:
					return GetPaymentItemString(pai);
				case DiscountItem di:
					return GetDiscountItemString(di);
				case ProductUpgrade pu:
					return GetProductUpgradeItemString(pu);
				case ProductPropertyChange ppc:
					return GetProductPropertyChangeItemString(ppc);
				case MealChange mc:
					return GetMealChangeItemString(mc);
				case MealIngredientChange mIC:
					return GetMealIngredientChangeItemString(mIC);
				case ProductDeleted pd:
					return GetDeletedProductItemString(pd);
				case PaymentDeleted pad:
					return GetDeletedPaymentItemString(pad);
				case InventoryItem ii:
					return GetInventoryItemString(ii);
				case MNUnknownItem ui:
					return GetMNUnknownItemString(ui);
				case CashInPrice cia:
					return GetCashInAmountString(cia);
				case ReportItem ri:
					return GetReportItemString(ri);
			}
		
			// These keywords expect a boxed decimal; any other argument type throws
			// InvalidCastException at the cast. With LineLength 20, "TOTAL" and 12.5m give
			// "TOTAL:" followed by 8 spaces and "$12.50".
			switch (format)
			{
				case "SUBTOTAL":
					return GetString("SUBTOTAL:", string.Format(culture, UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN, (decimal)arg));
				case "TAX":
					return GetString("TAX:", string.Format(culture, UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN, (decimal)arg));
				case "TOTAL":
					return GetString("TOTAL:", string.Format(culture, UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN, (decimal)arg));
				case "CHANGE":
					return GetString("CHANGE:", string.Format(culture, UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN, (decimal)arg));
				case "TIP":
					return GetString("TIP:", string.Format(culture, UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN, (decimal)arg));
				default:
					// Unrecognised formats fall back to the argument's own formatting in en-US; a
					// null arg yields an empty string.
					if (arg is IFormattable)
						return ((IFormattable)arg).ToString(format, culture);
					else
						return arg?.ToString() ?? string.Empty;
			}
		}

		/// <summary>
		/// Header items and unlisted item types give an empty string.
		/// </summary>
		private string GetReportItemString(ReportItem raportItem)
		{
			var result = string.Empty;

			switch (raportItem)
			{
				case var ri when ri is Header:
					break;
				case ReportPriceItem pi:
					// A price item borrows the payment layout through a temporary PaymentItem that
					// carries only the amount and the item name. It therefore prints as the
					// uppercased name with a colon, plus the currency value.
					var paymentItem = new PaymentItem()
					{
						Amount = pi.Value,
                        Payment = new Payments.Payment() {  DisplayAs = raportItem.Name}
                        
					};
					result = GetPaymentItemString(paymentItem);
					break;
				case ReportQuantityItem qi:
					// Value.ToString() without a provider uses the current thread culture, not the
					// en-US culture field.
					result = GetSimpleNameValueLine(raportItem.Name, qi.Value.ToString());
					break;
				case TextItem ti:
					result = GetSimpleNameValueLine(raportItem.Name, ti.Value);
					break;
			}

			return result;
		}

		/// <summary>
		/// Produces the optional prefix, a space and the uppercased name, followed by the amount
		/// right-aligned to LineLength.
		/// </summary>
		private string GetCashInAmountString(CashInPrice cashInAmount)
		{
			var result = new StringBuilder();
			string prefix;
			if(!String.IsNullOrEmpty(cashInAmount.Prefix))
			{
				prefix = cashInAmount.Prefix + " " + cashInAmount.Name.ToUpper();
			} else
			{
				prefix = cashInAmount.Name.ToUpper();
			}

			// Can be zero or negative; PadLeft with a width not above the value length returns the
			// value unchanged, so a negative width is taken as zero.
			var requiredSpaces = Math.Max(LineLength - prefix.Length, 0);
			// Always uses the plain currency pattern, so UseBrackets has no effect on this line.
			var values = string.Format(culture, CURRENCY_PATTERN, cashInAmount.Amount);
			result.Append(prefix);
			// Padding the value to the space left after the prefix right-aligns it. Nothing is
			// cut, so a value longer than that space makes the line longer than LineLength.
			result.Append(values.PadLeft(requiredSpaces, ' '));
            return result.ToString();
		}

		/// <summary>
		/// Left-aligns the name and right-aligns the value within LineLength by left-padding the
		/// value. Nothing is truncated.
		/// </summary>
		private string GetSimpleNameValueLine(string name, string value)
		{
			var sb = new StringBuilder();

			var requiredSpaces = Math.Max(LineLength - name.Length, 0);

			sb.Append(name);
			sb.Append(value.PadLeft(requiredSpaces, ' '));

			return sb.ToString();
		}

		private string GetInventoryItemString(InventoryItem inventoryItem)
		{
			return GetSimpleNameValueLine(inventoryItem.ItemName, inventoryItem.Quantity.ToString());
		}


		/// <summary>
		/// Builds one line that shows only what changed. The name, price and quantity each appear
		/// as "old &gt; new" when they differ, or as a single value when they match. This layout
		/// ignores UseBrackets.
		/// </summary>
		string GetProductPropertyChangeItemString(ProductPropertyChange ppc)
		{
			string propertyChane = string.Empty;
			string productPart = string.Empty;
			string pricePart = string.Empty;

			//Change name part or use item name
			if (!string.Equals(ppc.From.DisplayAs, ppc.To.DisplayAs, StringComparison.OrdinalIgnoreCase))
			{
				// The name comparison ignores case, so a change in letter case alone still prints
				// just the old name.
				propertyChane = string.Format("{0} {1} {2}", ppc.From.DisplayAs, PREFIX, ppc.To.DisplayAs);
			}
			else
			{
				propertyChane = string.Format("{0}", ppc.From.DisplayAs);
			}

			//Change price part or use item price part
			if (ppc.From.Price != ppc.To.Price)
			{
				pricePart = string.Format(culture, PRICE_CHANGE_PATTERN, ppc.From.Price, ppc.To.Price);
			}
			else
			{
				//Equal
				pricePart = string.Format(culture, CURRENCY_PATTERN, ppc.From.Price);
			}

			if (ppc.From.Quantity != ppc.To.Quantity)
			{
				productPart = string.Format(culture, QUANTITY_CHANGE_PATTERN, ppc.From.Quantity, ppc.To.Quantity);
			}
			else
			{
				//Equal
				productPart = string.Format(culture, "{0}", ppc.From.Quantity);
			}

			//Align and format strings
			var filler = string.Empty;
			// Unlike the product pattern this has no leading space; quantity 1 to 2 at an
			// unchanged 3.5 gives "(1 > 2) x $3.50".
			var detailPart = string.Format(culture, "{0} x {1}", productPart, pricePart);
			if ((propertyChane.Length + detailPart.Length) > LineLength)
			{
				// Truncation keeps the detail intact and shortens only the name. It removes
				// overdraft plus SUFFIX_LENGTH characters and then appends "...", so the finished
				// line is exactly LineLength long.
				int overdraft = propertyChane.Length + detailPart.Length - LineLength;
				if (propertyChane.Length > overdraft + SUFFIX_LENGTH)
				{
					propertyChane = propertyChane.Substring(0, propertyChane.Length - (overdraft + SUFFIX_LENGTH)) + SUFFIX;
				}
				else
				{
					// amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
					propertyChane = string.Empty.PadRight(LineLength, '?');
					// If the name is too short to absorb the cut, the whole line becomes
					// LineLength question marks with no value.
					detailPart = string.Empty;
				}
			}
			else
			{
				// Filler is whatever remains after name and detail, so name, filler and detail
				// together always fill exactly LineLength.
				filler = string.Empty.PadLeft(LineLength - propertyChane.Length - detailPart.Length);
			}

			return new StringBuilder(LineLength).Append(propertyChane).Append(filler).Append(detailPart).ToString();
		}

		/// <summary>
		/// A top-level item (Parent null) prints its name flush left. A qualifier child is marked
		/// "&gt;&gt;" and any other child "&gt;", which sets modifiers apart under their parent
		/// item.
		/// </summary>
		string GetProductItemString(ProductItem pi)
		{
			// The price is later passed through Math.Abs, so this line always shows it without a
			// sign and the bracketed negative section never applies to it.
			string pattern = UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

			//1. Product part
			string productPart = string.Empty;
			if (pi.Parent == null)
			{
				productPart = pi.Product.DisplayAs;
			}
			else if (pi.Product.IsQualifier)
			{
				productPart = string.Format("{0} {1}", PREFIXx2, pi.Product.DisplayAs);
			}
			else
			{
				productPart = string.Format("{0} {1}", PREFIX, pi.Product.DisplayAs);
			}
			
			//2. Detail part
			//2.1. Calculate step
			string detailPart = string.Format(culture, pattern, pi.Quantity, Math.Abs(pi.Price));

			//3. Align and format strings
			string separatorPart = string.Empty;
			// Example with LineLength 20, a 19-character name and the 10-character detail " 2 x
			// $5.99": overdraft is 9. The name keeps 19 - 12 = 7 characters plus "...", giving 10
			// + 10 = 20.
			if ((productPart.Length + detailPart.Length) > LineLength)
			{
				int overdraft = productPart.Length + detailPart.Length - LineLength;
				if (productPart.Length > overdraft + SUFFIX_LENGTH)
				{
					productPart = productPart.Substring(0, productPart.Length - (overdraft + SUFFIX_LENGTH)) + SUFFIX;
				}
				else
				{
					// amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
					productPart = string.Empty.PadRight(LineLength, '?');
					detailPart = string.Empty;
				}
			}
			else
			{
				separatorPart = string.Empty.PadLeft(LineLength - productPart.Length - detailPart.Length);
			}

			return new StringBuilder(LineLength).Append(productPart).Append(separatorPart).Append(detailPart).ToString();
		}

		/// <summary>
		/// Uses the same layout as a top-level product line but keeps the price's sign, so with
		/// UseBrackets a negative price prints in parentheses.
		/// </summary>
		string GetDeletedProductItemString(ProductDeleted pd)
		{
			string pattern = UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

			//1. Product part
			string productPart = pd.Item.DisplayAs;

			//2. Detail part
			//2.1. Calculate step
			string detailPart = string.Format(culture, pattern, pd.Item.Quantity, pd.Item.Price);

			//3. Align and format strings
			string separatorPart = string.Empty;
			if ((productPart.Length + detailPart.Length) > LineLength)
			{
				int overdraft = productPart.Length + detailPart.Length - LineLength;
				if (productPart.Length > overdraft + SUFFIX_LENGTH)
				{
					productPart = productPart.Substring(0, productPart.Length - (overdraft + SUFFIX_LENGTH)) + SUFFIX;
				}
				else
				{
					// amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
					productPart = string.Empty.PadRight(LineLength, '?');
					detailPart = string.Empty;
				}
			}
			else
			{
				separatorPart = string.Empty.PadLeft(LineLength - productPart.Length - detailPart.Length);
			}

			return new StringBuilder(LineLength).Append(productPart).Append(separatorPart).Append(detailPart).ToString();
		}

		/// <summary>
		/// Uppercases with the invariant culture and adds a colon, then aligns through GetString,
		/// which never shortens the name.
		/// </summary>
		string GetDeletedPaymentItemString(PaymentDeleted pd)
		{
			var pattern = UseBrackets ? PAYMENT_ITEM_PATTERN_WITH_BRACKETS : PAYMENT_ITEM_PATTERN;
			string nameParet = string.Format("{0}:", pd.PaymentItem.DisplayAs.ToUpperInvariant());
			string amountPart = string.Format(culture, pattern, pd.PaymentItem.Amount);

			return GetString(nameParet, amountPart);
		}

		/// <summary>
		/// Prints "old &gt; new" for the name, while quantity and price come only from the new
		/// product.
		/// </summary>
		string GetProductUpgradeItemString(ProductChange pc)
		{
			string pattern = UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

			//1. Product part
			string productPart = string.Format("{0} {1} {2}", pc.From.DisplayAs, PREFIX, pc.To.DisplayAs);

			//2. Detail part
			//2.1. Calculate step
			string detailPart = string.Format(culture, pattern, pc.To.Quantity, pc.To.Price);

			//3. Align and format strings
			string separatorPart = string.Empty;
			if ((productPart.Length + detailPart.Length) > LineLength)
			{
				int overdraft = productPart.Length + detailPart.Length - LineLength;
				if (productPart.Length > overdraft + SUFFIX_LENGTH)
				{
					productPart = productPart.Substring(0, productPart.Length - (overdraft + SUFFIX_LENGTH)) + SUFFIX;
				}
				else
				{
					// amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
					productPart = string.Empty.PadRight(LineLength, '?');
					detailPart = string.Empty;
				}
			}
			else
			{
				separatorPart = string.Empty.PadLeft(LineLength - productPart.Length - detailPart.Length);
			}

			return new StringBuilder(LineLength).Append(productPart).Append(separatorPart).Append(detailPart).ToString();
		}

		/// <summary>
		/// Uses the same layout as a product upgrade, applied to a meal swap. The shown quantity
		/// and price are those of the replacement meal.
		/// </summary>
		string GetMealChangeItemString(MealChange mc)
		{
			string pattern = UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

			//1. Product part
			string productPart = string.Format("{0} {1} {2}", mc.From.DisplayAs, PREFIX, mc.To.DisplayAs);

			//2. Detail part
			//2.1. Calculate step
			string detailPart = string.Format(culture, pattern, mc.To.Quantity, mc.To.Price);

			//3. Align and format strings
			string separatorPart = string.Empty;
			if ((productPart.Length + detailPart.Length) > LineLength)
			{
				int overdraft = productPart.Length + detailPart.Length - LineLength;
				if (productPart.Length > overdraft + SUFFIX_LENGTH)
				{
					productPart = productPart.Substring(0, productPart.Length - (overdraft + SUFFIX_LENGTH)) + SUFFIX;
				}
				else
				{
					// amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
					productPart = string.Empty.PadRight(LineLength, '?');
					detailPart = string.Empty;
				}
			}
			else
			{
				separatorPart = string.Empty.PadLeft(LineLength - productPart.Length - detailPart.Length);
			}

			return new StringBuilder(LineLength).Append(productPart).Append(separatorPart).Append(detailPart).ToString();
		}

		/// <summary>
		/// Produces two lines: the meal name padded with trailing spaces to LineLength, then the
		/// ingredient change with its value right-aligned.
		/// </summary>
		string GetMealIngredientChangeItemString(MealIngredientChange mic)
		{
			string pattern = UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

			//1.1.Meal part
			string mealPart = string.Empty;
			string icPart = string.Empty;
			string mealDetailPart = mic.Meal.DisplayAs;
			string separatorPart = string.Empty;

			// Here the overdraft check simplifies to LineLength > 3. When it holds, the name is
			// cut to LineLength - 3 characters plus "..."; otherwise it becomes a row of question
			// marks.
			if (mealDetailPart.Length > LineLength)
			{
				int overdraft = mealDetailPart.Length - LineLength;
				if (mealDetailPart.Length > overdraft + SUFFIX_LENGTH)
				{
					mealDetailPart = mealDetailPart.Substring(0, mealDetailPart.Length - (overdraft + SUFFIX_LENGTH)) + SUFFIX;
				}
				else
				{
					// amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
					mealDetailPart = string.Empty.PadRight(LineLength, '?');
				}
			}
			else
			{
				separatorPart = string.Empty.PadLeft(LineLength - mealDetailPart.Length);
			}

			mealPart = new StringBuilder(LineLength).Append(mealDetailPart).Append(separatorPart).ToString();

			// The leading ">" indents the ingredient change under the meal line above it.
			string icDetailPart = string.Format("{0} {1} {2} {3}", PREFIX, mic.From.DisplayAs, PREFIX, mic.To.DisplayAs);
			string valuePart = string.Format(culture, pattern, mic.To.Quantity, mic.To.Price);

			string valueSeparatorPart = string.Empty;
			if ((icDetailPart.Length + valuePart.Length) > LineLength)
			{
				int overdraft = icDetailPart.Length + valuePart.Length - LineLength;
				if (icDetailPart.Length > overdraft + SUFFIX_LENGTH)
				{
					icDetailPart = icDetailPart.Substring(0, icDetailPart.Length - (overdraft + SUFFIX_LENGTH)) + SUFFIX;
				}
				else
				{
					// amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
					icDetailPart = string.Empty.PadRight(LineLength, '?');
					valuePart = string.Empty;
				}
			}
			else
			{
				valueSeparatorPart = string.Empty.PadLeft(LineLength - icDetailPart.Length - valuePart.Length);
			}

			icPart = new StringBuilder(LineLength).Append(icDetailPart).Append(valueSeparatorPart).Append(valuePart).ToString();

			// AppendLine inserts Environment.NewLine, so the result holds two printed lines and is
			// not bounded by a single LineLength.
			return new StringBuilder(LineLength).Append(mealPart).AppendLine().Append(icPart).ToString();
		}

		/// <summary>
		/// A transaction-level discount prints flush left, while an item discount gets the "&gt;"
		/// prefix that lines it up with child products. The amount keeps its sign.
		/// </summary>
		string GetDiscountItemString(DiscountItem di)
		{
			string pattern = UseBrackets ? DISCOUNT_PATTERN_WITH_BRACKETS : DISCOUNT_PATTERN;

			//1. Product part
			string productPart = di.Discount.IsTransactionDiscount ? di.Discount.DisplayAs : string.Format("{0} {1}", PREFIX, di.Discount.DisplayAs);
			
			//2. Detail part
			//2.1. Calculate step
			string detailPart = string.Format(culture, pattern, di.Amount);

			//3. Align and format strings
			string separatorPart = string.Empty;
			if ((productPart.Length + detailPart.Length) > LineLength)
			{
				int overdraft = productPart.Length + detailPart.Length - LineLength;
				if (productPart.Length > overdraft + SUFFIX_LENGTH)
				{
					productPart = productPart.Substring(0, productPart.Length - (overdraft + SUFFIX_LENGTH)) + SUFFIX;
				}
				else
				{
					// amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
					productPart = string.Empty.PadRight(LineLength, '?');
					detailPart = string.Empty;
				}
			}
			else
			{
				separatorPart = string.Empty.PadLeft(LineLength - productPart.Length - detailPart.Length);
			}

			return new StringBuilder(LineLength).Append(productPart).Append(separatorPart).Append(detailPart).ToString();
		}

		/// <summary>
		/// Uppercases the payment's display name with the invariant culture and adds a colon. The
		/// amount follows the bracket setting.
		/// </summary>
		string GetPaymentItemString(PaymentItem pi)
		{
			var pattern = UseBrackets ? PAYMENT_ITEM_PATTERN_WITH_BRACKETS : PAYMENT_ITEM_PATTERN;
			string nameParet = string.Format("{0}:", pi.Payment.DisplayAs.ToUpperInvariant());
			string amountPart = string.Format(culture, pattern, pi.Amount);

			return GetString(nameParet, amountPart);
		}

	    /// <summary>
	    /// Aligns a label and value without truncating. If both together exceed LineLength, the
	    /// line becomes question marks, because the label is never shortened here.
	    /// </summary>
	    string GetString(string name, string amount)
	    {
	        string separatorPart = string.Empty;

	        if ((amount.Length + name.Length) > LineLength)
	        {
	            // amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
	            name = string.Empty.PadRight(LineLength, '?');
	            amount = string.Empty;
	        }
	        else
	        {
	            separatorPart = string.Empty.PadLeft(LineLength - name.Length - amount.Length);
	        }

	        return new StringBuilder(this.LineLength).Append(name).Append(separatorPart).Append(amount).ToString();
	    }

		/// <summary>
		/// Quantity and amount are both optional. When both are present they use the product
		/// pattern, and when neither is present the detail is empty, so the name is simply padded
		/// to LineLength.
		/// </summary>
		string GetMNUnknownItemString(MNUnknownItem ui)
		{
			string pattern = UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;
			string cPAttern = UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN;

			//1. Product part
			string namePart = string.Empty;
			namePart = ui.DisplayAs;

			//2. Detail part
			//2.1. Calculate step
			string detailPart = string.Empty;
			if (ui.Amount.HasValue)
			{
				if (ui.Quantity.HasValue)
				{
					detailPart = string.Format(culture, pattern, ui.Quantity, ui.Amount);
				}
				else
				{
					detailPart = string.Format(culture, cPAttern, ui.Amount);
				}
			}
			else
			{
				if (ui.Quantity.HasValue)
				{
					detailPart = string.Format(culture, cPAttern, ui.Quantity);
				}
			}

			//3. Align and format strings
			string separatorPart = string.Empty;
			if ((namePart.Length + detailPart.Length) > LineLength)
			{
				int overdraft = namePart.Length + detailPart.Length - LineLength;
				if (namePart.Length > overdraft + SUFFIX_LENGTH)
				{
					namePart = namePart.Substring(0, namePart.Length - (overdraft + SUFFIX_LENGTH)) + SUFFIX;
				}
				else
				{
					// amount portion is bigger than the receipt's line length. let it be obvious that the printing is broken
					namePart = string.Empty.PadRight(LineLength, '?');
					detailPart = string.Empty;
				}
			}
			else
			{
				separatorPart = string.Empty.PadLeft(LineLength - namePart.Length - detailPart.Length);
			}

			// Uses the same truncate-or-pad scheme as the other item lines, so the result is
			// exactly LineLength characters in every branch.
			return new StringBuilder(LineLength).Append(namePart).Append(separatorPart).Append(detailPart).ToString();
		}

		#region Object Overrides

		public override string ToString()
		{
			return string.Format("[{0}: LineLength={1}, UseBrackets={2}]", GetType().Name, LineLength, UseBrackets);
		}

		#endregion // Object Overrides
	}
}
