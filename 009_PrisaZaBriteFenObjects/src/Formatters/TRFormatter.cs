/*
 * Builds fixed-width receipt lines in Turkish culture, with lira amounts. Format first chooses a
 * builder by the runtime type of the argument. If no type matches, it chooses by the format string
 * for totals, and otherwise falls back to ordinary culture formatting. Each builder makes a label
 * and an amount text, then pads between them so the amount sits at the right edge. When the two do
 * not fit, it shortens the label with "..." or replaces the whole line with '?' characters.
 * LineLength and UseBrackets are fixed at construction, and no member changes state afterwards.
 */
using System;
using System.Globalization;
using System.Text;

using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;

namespace PrisaZa.BriteFen.Objects.Formatters
{
    public class TRFormatter : Formatter
    {
        const string PRODUCT_ITEM_PATTERN = " {0} x {1:#,0.00 ₺}";
        /// <summary>
        /// The two sections split on ';'. Zero and positive values get a trailing space, while
        /// negatives lose the minus sign and go in parentheses: 3.5 gives " 1 x 3,50 ₺ " and -3.5
        /// gives " 1 x(3,50 ₺)". Both end in the same column, so amounts stay aligned.
        /// </summary>
        const string PRODUCT_ITEM_PATTERN_WITH_BRACKETS = " {0} {1:x #,0.00 ₺ ;x(#,0.00 ₺)}";
        const string PAYMENT_ITEM_PATTERN = "{0:#,0.00 ₺}";
        const string PAYMENT_ITEM_PATTERN_WITH_BRACKETS = "{0:#,0.00 ₺ ;(#,0.00 ₺)}";
        const string DISCOUNT_PATTERN = "{0:#,0.00 ₺}";
        const string DISCOUNT_PATTERN_WITH_BRACKETS = "{0:#,0.00 ₺ ;(#,0.00 ₺)}";
        const string CURRENCY_PATTERN = "{0:#,0.00 ₺}";
        const string CURRENCY_PATTERN_WITH_BRACKETS = "{0:#,0.00 ₺ ;(#,0.00 ₺)}";
        /// <summary>
        /// Old and new price, e.g. "(3,00 ₺ > 3,50 ₺)".
        /// </summary>
        const string PRICE_CHANGE_PATTERN = "({0:#,0.00 ₺} > {1:#,0.00 ₺})";
        /// <summary>
        /// "0.##" drops trailing zeros, so quantities 1 and 2.5 give "(1 &gt; 2,5)".
        /// </summary>
        const string QUANTITY_CHANGE_PATTERN = "({0:0.##} > {1:0.##})";

        const string SUFFIX = "...";
        const string PREFIX = ">";
        const string PREFIXx2 = ">>";
        /// <summary>
        /// Truncation reserves SUFFIX_LENGTH characters for SUFFIX, so these two must stay in step
        /// or shortened lines stop being exactly LineLength wide.
        /// </summary>
        const int SUFFIX_LENGTH = 3;
        /// <summary>
        /// Defaults to 50 columns with brackets off.
        /// </summary>
        public TRFormatter() : this(50, false)
        {
            
        }

        public TRFormatter(int lineLength) : this(lineLength, false)
        {
            
        }
        /// <summary>
        /// tr-TR uses '.' for grouping and ',' for decimals, so 1234.5 renders as "1.234,50 ₺".
        /// Labels built with string.Format without this culture only concatenate text.
        /// </summary>
        readonly CultureInfo culture = CultureInfo.GetCultureInfo("tr-TR");
        public TRFormatter(int lineLength, bool useBrackets)
        {
            // Widths below 1 are rejected before any state is set.
            if(lineLength < 1)
            {
                throw new ArgumentOutOfRangeException(string.Format("parameter: {0}, value: {1}", nameof(lineLength), lineLength));
            }
            this.LineLength = lineLength;
            this.UseBrackets = useBrackets;
        }
    
        public int LineLength { get; }

        public bool UseBrackets { get; }

        /// <summary>
        /// string.Format asks the provider for an ICustomFormatter. Returning this sends every
        /// argument through Format, and any other requested service gets null.
        /// </summary>
        public override object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;
            else
                return null;
        }

        /// <summary>
        /// Type matches win over the format string, so an item is rendered the same way whatever
        /// format is given. A null arg, or one of an unmatched type, falls through to the format
        /// switch.
        /// </summary>
        public override string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg != null)
            {
                switch (arg)
                {
                    case ProductItem pi:
                        return GetProductItemString(pi);
                        
                    case PaymentItem pyi:
                        return GetPaymentItemString(pyi);

                    case DiscountItem di:
                        return GetDiscountItemString(di);

                    case ProductUpgrade pu:
                        return GetProductUpgradeItemString(pu);

                    case MealChange mc:
                        return GetMealChangeItemString(mc);

                    case MealIngredientChange mic:
                        return GetMealIngredientChangeItemString(mic);

                    case ProductPropertyChange ppc:
                        return GetProductPropertyChangeItemString(ppc);

                    case ProductDeleted pd:
                        return GetDeletedProductItemString(pd);

                    case MNUnknownItem ui:
                        return GetMNUnknownItemString(ui);

                    default:
                        break;
                }
            }

            // For the four total labels, arg must be a boxed decimal. A null or any other boxed
            // type throws when unboxed. With width 20, string.Format(f, "{0:TOTAL}", 12.5m) gives
            // "TOPLAM:", six spaces, then "12,50 ₺".
            switch(format)
            {
                case "SUBTOTAL":
                    return GetString("SUBTOTAL:", string.Format(culture, UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN, (decimal)arg));

                case "TAX":
                    return GetString("VERGİ:", string.Format(culture, UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN, (decimal)arg));

                case "TOTAL":
                    return GetString("TOPLAM:", string.Format(culture, UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN, (decimal)arg));

                case "CHANGE":
                    return GetString("DİNLENME:", string.Format(culture, UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN, (decimal)arg));

                default:
                    // For any unrecognised format, arg is formatted with Turkish culture when it
                    // is IFormattable. A null arg yields an empty string.
                    if (arg is IFormattable)
                        return ((IFormattable)arg).ToString(format, culture);
                    else
                        return arg?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Each part shows "old &gt; new" only when it changed. Names are compared ignoring case,
        /// and the layout is "qty x price" right-aligned after the name. Unlike the product
        /// patterns, p5 has no leading space, and the price-change pattern ignores UseBrackets.
        /// </summary>
        private string GetProductPropertyChangeItemString(ProductPropertyChange ppc)
        {
            string p1 = string.Empty;
            string p2 = string.Empty;
            string p3 = string.Empty;

            if(!string.Equals(ppc.From.DisplayAs, ppc.To.DisplayAs, StringComparison.OrdinalIgnoreCase))
            {
                p1 = string.Format("{0} {1} {2}", ppc.From.DisplayAs, PREFIX, ppc.To.DisplayAs);
            }
            else
            {
                p1 = string.Format("{0}", ppc.From.DisplayAs);
            }

            if (ppc.From.Price != ppc.To.Price)
            {
                p2 = string.Format(culture, PRICE_CHANGE_PATTERN, ppc.From.Price, ppc.To.Price);
            }
            else
            {
                p2 = string.Format(culture, CURRENCY_PATTERN, ppc.From.Price);
            }

            if (ppc.From.Quantity != ppc.To.Quantity)
            {
                p3 = string.Format(culture, QUANTITY_CHANGE_PATTERN, ppc.From.Quantity, ppc.To.Quantity);
            }
            else
            {
                p3 = string.Format(culture, "{0}", ppc.From.Quantity);
            }
            
            string p4 = string.Empty;
            
            // Quantity comes first, then the price text, e.g. "(1 > 2,5) x 3,00 ₺".
            string p5 =  string.Format(culture, "{0} x {1}", p3, p2);

            // Uses the same shorten-or-fill rule as the product line below.
            if (p1.Length + p5.Length > this.LineLength)
            {
                int totalOverLength = p1.Length + p5.Length - this.LineLength;

                if (p1.Length > totalOverLength + SUFFIX_LENGTH)
                {
                    p1 = p1.Substring(0, p1.Length - (totalOverLength + SUFFIX_LENGTH)) + SUFFIX;
                }
                else
                {
                    p1 = string.Empty.PadRight(this.LineLength, '?');
                    p5 = string.Empty;
                }
            }
            else
            {
                p4 = string.Empty.PadLeft(this.LineLength - p1.Length - p5.Length);
            }

            return new StringBuilder(this.LineLength).Append(p1).Append(p4).Append(p5).ToString();
        }

        /// <summary>
        /// Renders an order line as name plus " qty x unit price", indented by its place under a
        /// parent.
        /// </summary>
        private string GetProductItemString(ProductItem pi)
        {
            const string PRODUCT_ITEM_PATTERN = " {0} x {1:#,0.00 ₺}";
            const string PRODUCT_ITEM_PATTERN_WITH_BRACKETS = " {0} {1:x #,0.00 ₺ ;x(#,0.00 ₺)}";
            string pattern = this.UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

            string p1 = string.Empty;

            // Top-level items are unprefixed. Children get ">" and qualifier children get ">>", so
            // nesting depth is visible on the receipt.
            if(pi.Parent == null)
            {
                p1 = pi.Product.DisplayAs;
            }
            else if(pi.Product.IsQualifier)
            {
                p1 = string.Format("{0} {1}", PREFIXx2, pi.Product.DisplayAs);
            }
            else
            {
                p1 = string.Format("{0} {1}", PREFIX, pi.Product.DisplayAs);
            }

            // Math.Abs makes the price non-negative, so the bracket pattern only ever uses its
            // first section here, which adds the trailing space.
            string p2 = string.Format(culture, pattern, pi.Quantity, Math.Abs(pi.Price));
            string p3 = string.Empty;

            // Example with LineLength 20: "Chicken Burger Menu" (19) plus " 2 x 45,00 ₺" (12) is
            // 31, so the overflow is 11. Since 19 > 14, the name keeps 19 - 14 = 5 characters:
            // "Chick..." (8) plus 12 gives exactly 20.
            if (p1.Length + p2.Length > this.LineLength)
            {
                int totalOverLength = p1.Length + p2.Length - this.LineLength;

                if (p1.Length > totalOverLength + SUFFIX_LENGTH)
                {
                    // The shortened label is p1.Length minus the overflow, so label plus amount
                    // equals LineLength.
                    p1 = p1.Substring(0, p1.Length - (totalOverLength + SUFFIX_LENGTH)) + SUFFIX;
                }
                else
                {
                    // When the label cannot keep even one character before the suffix (e.g. the
                    // amount alone is nearly the full width), the line becomes LineLength '?'
                    // characters and the amount is dropped. The width is still exact.
                    p1 = string.Empty.PadRight(this.LineLength, '?');
                    p2 = string.Empty;
                }
            }
            else
            {
                // The padding is zero when label and amount fill the line exactly.
                p3 = string.Empty.PadLeft(this.LineLength - p1.Length - p2.Length);
            }

            // In all three branches the result is exactly LineLength characters.
            return new StringBuilder(this.LineLength).Append(p1).Append(p3).Append(p2).ToString();
        }

        /// <summary>
        /// Deleted lines carry no prefix, and the price is not made absolute. A negative price
        /// therefore shows in parentheses when UseBrackets is on, or with a minus sign otherwise,
        /// e.g. " 1 x -3,50 ₺".
        /// </summary>
        private string GetDeletedProductItemString(ProductDeleted pd)
        {
            const string PRODUCT_ITEM_PATTERN = " {0} x {1:#,0.00 ₺}";
            const string PRODUCT_ITEM_PATTERN_WITH_BRACKETS = " {0} {1:x #,0.00 ₺ ;x(#,0.00 ₺)}";
            string pattern = this.UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

            string p1 = pd.Item.DisplayAs;
            
            string p2 = string.Format(culture, pattern, pd.Item.Quantity, pd.Item.Price);
            string p3 = string.Empty;

            if (p1.Length + p2.Length > this.LineLength)
            {
                int totalOverLength = p1.Length + p2.Length - this.LineLength;

                if (p1.Length > totalOverLength + SUFFIX_LENGTH)
                {
                    p1 = p1.Substring(0, p1.Length - (totalOverLength + SUFFIX_LENGTH)) + SUFFIX;
                }
                else
                {
                    p1 = string.Empty.PadRight(this.LineLength, '?');
                    p2 = string.Empty;
                }
            }
            else
            {
                p3 = string.Empty.PadLeft(this.LineLength - p1.Length - p2.Length);
            }

            return new StringBuilder(this.LineLength).Append(p1).Append(p3).Append(p2).ToString();
        }

        /// <summary>
        /// Format passes a ProductUpgrade here. The label shows "from &gt; to", and the amount uses
        /// the target's quantity and price.
        /// </summary>
        private string GetProductUpgradeItemString(ProductChange pc)
        {
            const string PRODUCT_ITEM_PATTERN = " {0} x {1:#,0.00 ₺}";
            const string PRODUCT_ITEM_PATTERN_WITH_BRACKETS = " {0} {1:x #,0.00 ₺ ;x(#,0.00 ₺)}";
            string pattern = this.UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

            string p1 = string.Format("{0} {1} {2}", pc.From.DisplayAs, PREFIX, pc.To.DisplayAs);
            string p2 = string.Format(culture, pattern, pc.To.Quantity, pc.To.Price);
            string p3 = string.Empty;

            if (p1.Length + p2.Length > this.LineLength)
            {
                int totalOverLength = p1.Length + p2.Length - this.LineLength;

                if (p1.Length > totalOverLength + SUFFIX_LENGTH)
                {
                    p1 = p1.Substring(0, p1.Length - (totalOverLength + SUFFIX_LENGTH)) + SUFFIX;
                }
                else
                {
                    p1 = string.Empty.PadRight(this.LineLength, '?');
                    p2 = string.Empty;
                }
            }
            else
            {
                p3 = string.Empty.PadLeft(this.LineLength - p1.Length - p2.Length);
            }

            return new StringBuilder(this.LineLength).Append(p1).Append(p3).Append(p2).ToString();
        }

        /// <summary>
        /// Uses the same layout as an upgrade: "from &gt; to" with the target's quantity and price.
        /// </summary>
        private string GetMealChangeItemString(MealChange mc)
        {
            const string PRODUCT_ITEM_PATTERN = " {0} x {1:#,0.00 ₺}";
            const string PRODUCT_ITEM_PATTERN_WITH_BRACKETS = " {0} {1:x #,0.00 ₺ ;x(#,0.00 ₺)}";
            string pattern = this.UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

            string p1 = string.Format("{0} {1} {2}", mc.From.DisplayAs, PREFIX, mc.To.DisplayAs);
            string p2 = string.Format(culture, pattern, mc.To.Quantity, mc.To.Price);
            string p3 = string.Empty;

            if (p1.Length + p2.Length > this.LineLength)
            {
                int totalOverLength = p1.Length + p2.Length - this.LineLength;

                if (p1.Length > totalOverLength + SUFFIX_LENGTH)
                {
                    p1 = p1.Substring(0, p1.Length - (totalOverLength + SUFFIX_LENGTH)) + SUFFIX;
                }
                else
                {
                    p1 = string.Empty.PadRight(this.LineLength, '?');
                    p2 = string.Empty;
                }
            }
            else
            {
                p3 = string.Empty.PadLeft(this.LineLength - p1.Length - p2.Length);
            }

            return new StringBuilder(this.LineLength).Append(p1).Append(p3).Append(p2).ToString();
        }

        /// <summary>
        /// Produces two lines. The first holds the meal name alone, padded to full width; the
        /// second holds "&gt; from &gt; to" with the new ingredient's quantity and price.
        /// </summary>
        private string GetMealIngredientChangeItemString(MealIngredientChange mic)
        {
            const string PRODUCT_ITEM_PATTERN = " {0} x {1:#,0.00 ₺}";
            const string PRODUCT_ITEM_PATTERN_WITH_BRACKETS = " {0} {1:x #,0.00 ₺ ;x(#,0.00 ₺)}";
            string pattern = this.UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;

            string p1 = string.Empty;
            string p2 = string.Empty;

            string q1 = mic.Meal.DisplayAs;
            string p3 = string.Empty;

            // With no amount on this line, the overflow check reduces to LineLength > 3. A long
            // name is then cut to LineLength - 3 characters plus "...".
            if (q1.Length > this.LineLength)
            {
                int totalOverLength = q1.Length - this.LineLength;

                if (q1.Length > totalOverLength + SUFFIX_LENGTH)
                {
                    q1 = q1.Substring(0, q1.Length - (totalOverLength + SUFFIX_LENGTH)) + SUFFIX;
                }
                else
                {
                    // This is reached only when LineLength is 3 or less.
                    q1 = string.Empty.PadRight(this.LineLength, '?');
                }
            }
            else
            {
                p3 = string.Empty.PadLeft(this.LineLength - q1.Length);
            }

            p1 = new StringBuilder(this.LineLength).Append(q1).Append(p3).ToString();

            // The leading ">" indents the ingredient change under the meal line.
            string q2 = string.Format("{0} {1} {2} {3}", PREFIX, mic.From.DisplayAs, PREFIX, mic.To.DisplayAs);
            string p4 = string.Format(culture, pattern, mic.To.Quantity, mic.To.Price);
            string p5 = string.Empty;

            if (q2.Length + p4.Length > this.LineLength)
            {
                int totalOverLength = q2.Length + p4.Length - this.LineLength;

                if (q2.Length > totalOverLength + SUFFIX_LENGTH)
                {
                    q2 = q2.Substring(0, q2.Length - (totalOverLength + SUFFIX_LENGTH)) + SUFFIX;
                }
                else
                {
                    q2 = string.Empty.PadRight(this.LineLength, '?');
                    p4 = string.Empty;
                }
            }
            else
            {
                p5 = string.Empty.PadLeft(this.LineLength - q2.Length - p4.Length);
            }

            p2 = new StringBuilder(this.LineLength).Append(q2).Append(p5).Append(p4).ToString();

            // AppendLine inserts Environment.NewLine, so the result is two lines, each LineLength
            // wide.
            return new StringBuilder(this.LineLength).Append(p1).AppendLine().Append(p2).ToString();
        }

        /// <summary>
        /// Renders a discount name with its amount right-aligned.
        /// </summary>
        private string GetDiscountItemString(DiscountItem di)
        {
            const string DISCOUNT_PATTERN = "{0:#,0.00 ₺}";
            const string DISCOUNT_PATTERN_WITH_BRACKETS = "{0:#,0.00 ₺ ;(#,0.00 ₺)}";

            string pattern = this.UseBrackets ? DISCOUNT_PATTERN_WITH_BRACKETS : DISCOUNT_PATTERN;

            // Transaction discounts stay unprefixed. Any other discount gets ">" so it reads as
            // attached to an item.
            string p1 = di.Discount.IsTransactionDiscount ? di.Discount.DisplayAs : string.Format("{0} {1}", PREFIX, di.Discount.DisplayAs);
            // The amount is used as given, so a negative discount gets parentheses when
            // UseBrackets is on.
            string p2 = string.Format(culture, pattern, di.Amount);
            string p3 = string.Empty;

            if (p1.Length + p2.Length > this.LineLength)
            {
                int totalOverLength = p1.Length + p2.Length - this.LineLength;

                if (p1.Length > totalOverLength + SUFFIX_LENGTH)
                {
                    p1 = p1.Substring(0, p1.Length - (totalOverLength + SUFFIX_LENGTH)) + SUFFIX;
                }
                else
                {
                    p1 = string.Empty.PadRight(this.LineLength, '?');
                    p2 = string.Empty;
                }
            }
            else
            {
                p3 = string.Empty.PadLeft(this.LineLength - p1.Length - p2.Length);
            }

            return new StringBuilder(this.LineLength).Append(p1).Append(p3).Append(p2).ToString();
        }

        /// <summary>
        /// Upper-cases the payment name with invariant rules and adds a colon, e.g. "cash" becomes
        /// "CASH:".
        /// </summary>
        private string GetPaymentItemString(PaymentItem pi)
        {
            const string PAYMENT_ITEM_PATTERN = "{0:#,0.00 ₺}";
            const string PAYMENT_ITEM_PATTERN_WITH_BRACKETS = "{0:#,0.00 ₺ ;(#,0.00 ₺)}";

            string pattern = this.UseBrackets ? PAYMENT_ITEM_PATTERN_WITH_BRACKETS : PAYMENT_ITEM_PATTERN;

            string p1 = string.Format("{0}:", pi.Payment.DisplayAs.ToUpperInvariant());
            string p2 = string.Format(culture, pattern, pi.Amount);

            // Payments go through GetString, which never shortens the name.
            return GetString(p1, p2);
        }

        /// <summary>
        /// Shared by the totals and payments. These labels are never truncated: if label and amount
        /// exceed LineLength, the whole line becomes '?' characters. Otherwise spaces push the
        /// amount to the right edge.
        /// </summary>
        private string GetString(string name, string amount)
        {
            string p1 = name;
            string p2 = amount;
            string p3 = string.Empty;

            if (p2.Length + p1.Length > this.LineLength)
            {
                p1 = string.Empty.PadRight(this.LineLength, '?');
                p2 = string.Empty;
            }
            else
            {
                p3 = string.Empty.PadLeft(this.LineLength - p1.Length - p2.Length);
            }

            return new StringBuilder(this.LineLength).Append(p1).Append(p3).Append(p2).ToString();
        }

        /// <summary>
        /// Handles optional amount and quantity. With both, it uses the product pattern. With an
        /// amount only, it uses the currency pattern. With only a quantity, the quantity itself
        /// goes through the currency pattern.
        /// </summary>
        private string GetMNUnknownItemString(MNUnknownItem ui)
        {
            const string PRODUCT_ITEM_PATTERN = " {0} x {1:#,0.00 ₺}";
            const string PRODUCT_ITEM_PATTERN_WITH_BRACKETS = " {0} {1:x #,0.00 ₺ ;x(#,0.00 ₺)}";
            const string CURRENCY_PATTERN = "{0:#,0.00 ₺}";
            const string CURRENCY_PATTERN_WITH_BRACKETS = "{0:#,0.00 ₺ ;(#,0.00 ₺)}";

            string ppattern = this.UseBrackets ? PRODUCT_ITEM_PATTERN_WITH_BRACKETS : PRODUCT_ITEM_PATTERN;
            string cpattern = this.UseBrackets ? CURRENCY_PATTERN_WITH_BRACKETS : CURRENCY_PATTERN;

            string p1 = string.Empty;
            p1 = ui.DisplayAs;

            string p2 = string.Empty;
            if (ui.Amount.HasValue)
            {
                if (ui.Quantity.HasValue)
                {
                    p2 = string.Format(culture, ppattern, ui.Quantity, ui.Amount);
                }
                else
                {
                    p2 = string.Format(culture, cpattern, ui.Amount);
                }
            }
            else if (ui.Quantity.HasValue)
            {
                p2 = string.Format(culture, cpattern, ui.Quantity);
            }

            // When neither value is present, p2 stays empty and the name is padded to the full
            // width.
            string p3 = string.Empty;

            if (p1.Length + p2.Length > this.LineLength)
            {
                int totalOverLength = p1.Length + p2.Length - this.LineLength;

                if (p1.Length > totalOverLength + SUFFIX_LENGTH)
                {
                    p1 = p1.Substring(0, p1.Length - (totalOverLength + SUFFIX_LENGTH)) + SUFFIX;
                }
                else
                {
                    p1 = string.Empty.PadRight(this.LineLength, '?');
                    p2 = string.Empty;
                }
            }
            else
            {
                p3 = string.Empty.PadLeft(this.LineLength - p1.Length - p2.Length);
            }

            return new StringBuilder(this.LineLength).Append(p1).Append(p3).Append(p2).ToString();
        }

        /// <summary>
        /// Gives a diagnostic description, e.g. "[TRFormatter: LineLength=50, UseBrackets=False]"
        /// for the default constructor.
        /// </summary>
        public override string ToString()
        {
            return $"[{GetType().Name}: LineLength={LineLength}, UseBrackets={UseBrackets}]";
        }
    }
}
