/*
 * Renders a SimphonyEvent as a SimphonyOverlay: a one-line text Body plus register and transaction
 * numbers and the message's local time. CreateOverlay writes a readable event title, then values
 * read from fixed element paths in the event XML, chosen by event type and each followed by a
 * space. Amounts get a leading minus and currency sign, item counts may come from the description,
 * and discount voids can show a percent. NewTransaction, ErrorMessage, and item events whose name
 * is missing or contains "{" yield null.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;
using PrisaZa.BriteFen.Objects;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Creators
{
    internal class OverlayCreator : IOverlayCreator
    {
        private const string CurrencySign = "$";
        private const string PercentSymbol = "%";
        private const string TerminalIndicator = "T";
        /// <summary>
        /// A single space used as the separator after values. AddItemCountLine writes two of them
        /// in a row to form an indent.
        /// </summary>
        private const string ModifierTab = " ";

        /// <summary>
        /// These element paths are walked from the event's root by ShellOutValue. A missing step
        /// yields null, and the value is then skipped.
        /// </summary>
        private static readonly string[] CheckNumberPath = {"eventBody", "check", "checkNumber"};
        private static readonly string[] CheckSubtotalPath = {"eventBody", "check", "subTotal"};
        private static readonly string[] CheckOpenNumberPath = {"eventBody", "checkOpen", "checkNumber"};
        private static readonly string[] ChangeDueChangeDuePath = {"eventBody", "changeDue", "changeDue"};
        private static readonly string[] MenuItemCountPath = {"eventBody", "menuItem", "count"};
        private static readonly string[] MenuItemNamePath = {"eventBody", "menuItem", "name"};
        private static readonly string[] MenuItemDescriptionPath = {"eventBody", "menuItem", "description"};
        private static readonly string[] MenuItemTotalPath = {"eventBody", "menuItem", "total"};
        private static readonly string[] DiscountCountPath = {"eventBody", "discount", "count"};
        private static readonly string[] DiscountNamePath = {"eventBody", "discount", "name"};
        private static readonly string[] DiscountTotalPath = {"eventBody", "discount", "total"};
        private static readonly string[] DiscountPercentPath = {"eventBody", "discount", "percent"};
        private static readonly string[] AutomaticDiscountCountPath = {"eventBody", "automaticDiscount", "count"};
        private static readonly string[] AutomaticDiscountNamePath = {"eventBody", "automaticDiscount", "name"};
        private static readonly string[] AutomaticDiscountAmountPath = {"eventBody", "automaticDiscount", "amount"};
        private static readonly string[] TenderMediaNamePath = {"eventBody", "tenderMedia", "name"};
        private static readonly string[] TenderMediaTotalPath = {"eventBody", "tenderMedia", "total"};
        private static readonly string[] TotalDueTotalDuePath = {"eventBody", "totalDue", "totalDue"};
        private static readonly string[] TaxDueTotalTaxPath = {"eventBody", "taxDue", "totalTax"};
        private static readonly string[] EventBodyAmountPath = {"eventBody", "amount"};
        /// <summary>
        /// Reads the workstation's objectNumber, not its name.
        /// </summary>
        private static readonly string[] WorkstationNamePath = {"eventHeader", "workstation", "objectNumber"};
        private static readonly string[] EmployeeFirstNamePath = {"eventBody", "employee", "firstName"};
        private static readonly string[] EmployeeLastNamePath = {"eventBody", "employee", "lastName"};
        private static readonly string[] CashDrawerNumberPath = {"eventBody", "cashDrawer"};

        /// <summary>
        /// Reused for every call and cleared at the start of CreateOverlay, so one instance builds
        /// one overlay at a time.
        /// </summary>
        private readonly StringBuilder _stringBuilder;

        public OverlayCreator()
        {
            _stringBuilder = new StringBuilder();
        }

        public SimphonyOverlay CreateOverlay(SimphonyEvent simphonyEvent)
        {
            _stringBuilder.Clear();

            // The title comes first. For example, "TmedVoid" becomes "TenderVoid" and then "Tender
            // Void", and "MiVoid" becomes "Void". A bare "Mi" becomes empty, and AppendWhitespace
            // then leaves a single leading space.
            _stringBuilder.Append(SeparateByCamelHump(Translate(simphonyEvent.Type)));
            AppendWhitespace();

            // The ids are ints, so a number EventCreator could not parse shows as "0". The time is
            // the message's LocalTime, not the event's Date.
            var messageOverlay = new SimphonyOverlay
            {
                RegisterId = simphonyEvent.RegisterId.ToString(),
                TransactionId = simphonyEvent.TransactionId.ToString(),
                LocalDateTime = simphonyEvent.Message.LocalTime
            };

            // Types with no case here keep just the title and still produce an overlay.
            switch (simphonyEvent.Type)
            {
                case "NewTransaction":
                    return null;

                case "BeginCheck":
                    // Both check number paths are tried, and whichever is missing adds nothing.
                    AddLine(simphonyEvent.Body, CheckOpenNumberPath);
                    AddLine(simphonyEvent.Body, CheckNumberPath);
                    // The terminal marker is appended without a separator, so it joins the
                    // workstation number, e.g. "Begin Check 1234 T5 ".
                    AddLine(TerminalIndicator, false);
                    AddLine(simphonyEvent.Body, WorkstationNamePath);
                    break;

                case "Mi":
                case "PriceOverride":
                    // Skips the item when its name is missing (the ?? true) or contains "{".
                    if (ShellOutValue(simphonyEvent.Body, MenuItemNamePath)?.Contains("{") ?? true)
                    {
                        return null;
                    }

                    AddItemCountLine(simphonyEvent.Body, MenuItemCountPath);
                    AddLine(simphonyEvent.Body, MenuItemNamePath);

                    // The ! lifts over the nullable result, so a missing total and a "$0.00" total
                    // both end as false and no amount is written.
                    if ((!ShellOutValue(simphonyEvent.Body, MenuItemTotalPath)?.Equals("$0.00") ?? false))
                    {
                        AddAmountLine(simphonyEvent.Body, MenuItemTotalPath);
                    }

                    break;

                case "Dsc":
                    AddLine(simphonyEvent.Body, DiscountCountPath);
                    AddLine(simphonyEvent.Body, DiscountNamePath);
                    AddAmountLine(simphonyEvent.Body, DiscountTotalPath);
                    break;

                case "SelectedItemChanged":
                    // Unlike the Mi case, the count is written as read, with no description lookup
                    // and no indent.
                    AddLine(simphonyEvent.Body, MenuItemCountPath);
                    AddLine(simphonyEvent.Body, MenuItemNamePath);
                    AddAmountLine(simphonyEvent.Body, MenuItemTotalPath);
                    break;

                case "SvcTotal":
                    AddAmountLine(simphonyEvent.Body, TenderMediaTotalPath);
                    break;

                case "Tmed":
                    AddLine(simphonyEvent.Body, TenderMediaNamePath);
                    AddAmountLine(simphonyEvent.Body, TenderMediaTotalPath);
                    break;

                case "FinalTender":
                    AddLine(simphonyEvent.Body, CheckNumberPath);
                    AddLine(TerminalIndicator, false);
                    AddLine(simphonyEvent.Body, WorkstationNamePath);
                    break;

                case "TaxDue":
                    AddAmountLine(simphonyEvent.Body, TaxDueTotalTaxPath);
                    break;

                case "TotalDue":
                    AddAmountLine(simphonyEvent.Body, TotalDueTotalDuePath);
                    break;

                case "MiVoid":
                    if (ShellOutValue(simphonyEvent.Body, MenuItemNamePath)?.Contains("{") ?? true)
                    {
                        return null;
                    }

                    AddItemCountLine(simphonyEvent.Body, MenuItemCountPath);
                    AddLine(simphonyEvent.Body, MenuItemNamePath);

                    if ((!ShellOutValue(simphonyEvent.Body, MenuItemTotalPath)?.Equals("$0.00") ?? false))
                    {
                        AddAmountLine(simphonyEvent.Body, MenuItemTotalPath);
                    }

                    break;

                case "TmedVoid":
                    AddLine(simphonyEvent.Body, TenderMediaNamePath);
                    AddAmountLine(simphonyEvent.Body, TenderMediaTotalPath);
                    break;

                case "DscVoid":
                    AddLine(simphonyEvent.Body, DiscountCountPath);
                    AddLine(simphonyEvent.Body, DiscountNamePath);
                    AddPercentLine(simphonyEvent.Body, DiscountPercentPath);
                    AddAmountLine(simphonyEvent.Body, DiscountTotalPath);
                    break;

                case "ChangeDue":
                    AddLine(simphonyEvent.Body, ChangeDueChangeDuePath);
                    break;

                case "MiReturn":
                    if (ShellOutValue(simphonyEvent.Body, MenuItemNamePath)?.Contains("{") ?? true)
                    {
                        return null;
                    }

                    AddItemCountLine(simphonyEvent.Body, MenuItemCountPath);
                    AddLine(simphonyEvent.Body, MenuItemNamePath);

                    if ((!ShellOutValue(simphonyEvent.Body, MenuItemTotalPath)?.Equals("$0.00") ?? false))
                    {
                        AddAmountLine(simphonyEvent.Body, MenuItemTotalPath);
                    }

                    break;

                case "SubTtlTrans":
                    AddAmountLine(simphonyEvent.Body, CheckSubtotalPath);
                    break;

                case "NoSale":
                    AddLine(simphonyEvent.Body, EmployeeFirstNamePath);
                    AddLine(simphonyEvent.Body, EmployeeLastNamePath);
                    AddLine(TerminalIndicator, false);
                    AddLine(simphonyEvent.Body, WorkstationNamePath);
                    break;

                case "AutomaticDiscount":
                    AddLine(simphonyEvent.Body, AutomaticDiscountNamePath);
                    AddAmountLine(simphonyEvent.Body, AutomaticDiscountAmountPath);
                    break;

                case "Svc":
                case "SvcVoid":
                case "SvcReturn":
                    AddLine(simphonyEvent.Body, MenuItemCountPath);
                    AddLine(simphonyEvent.Body, MenuItemNamePath);
                    AddAmountLine(simphonyEvent.Body, MenuItemTotalPath);
                    break;

                case "SignIn":
                case "SignOut":
                case "ClockIn":
                case "ClockOut":
                    AddLine(simphonyEvent.Body, EmployeeFirstNamePath);
                    AddLine(simphonyEvent.Body, EmployeeLastNamePath);
                    AddLine(TerminalIndicator, false);
                    AddLine(simphonyEvent.Body, WorkstationNamePath);
                    break;

                case "PaidInTill":
                case "PaidOutTill":
                case "CashPull":
                    AddAmountLine(simphonyEvent.Body, EventBodyAmountPath);
                    AddLine(simphonyEvent.Body, EmployeeFirstNamePath);
                    AddLine(simphonyEvent.Body, EmployeeLastNamePath);
                    AddLine(TerminalIndicator, false);
                    AddLine(simphonyEvent.Body, WorkstationNamePath);
                    break;

                case "OpenCashDrawer":
                    AddLine(simphonyEvent.Body, CashDrawerNumberPath);
                    // Sets DoNotBreak on this overlay, and the body is built as for other types.
                    messageOverlay.DoNotBreak = true;
                    break;

                case "ErrorMessage":
                    return null;

                case "UnassignTillFromCashDrawer":
                case "AssignTillToCashdrawer":
                case "Deposit":
                    AddLine(simphonyEvent.Body, EmployeeFirstNamePath);
                    AddLine(simphonyEvent.Body, EmployeeLastNamePath);
                    AddLine(TerminalIndicator, false);
                    AddLine(simphonyEvent.Body, WorkstationNamePath);
                    break;
            }

            messageOverlay.Body = _stringBuilder.ToString();
            return messageOverlay;
        }

        /// <summary>
        /// Replaces count with the number after "Count=" in the menu item description, so
        /// "Count=2.5" gives "2.5". With no description or no match, count stays as read.
        /// </summary>
        private static void TransformCount(XElement simphonyEventBody, ref string count)
        {
            var description = ShellOutValue(simphonyEventBody, MenuItemDescriptionPath);

            if (description == null)
            {
                return;
            }

            var result = Regex.Match(description, "Count=([0-9.,]+)").Groups[1].Value;

            if (string.IsNullOrEmpty(result))
            {
                return;
            }

            count = result;
        }

        private void AddItemCountLine(XElement body, IEnumerable<string> nodeNames)
        {
            var value = ShellOutValue(body, nodeNames);
            TransformCount(body, ref value);
            AddLine(value, true);

            // Reads the raw count again, not the transformed one. When it is missing or "0",
            // AddLine(" ") appends the space plus its separator, so a "0" count yields "0   ".
            if (ShellOutValue(body, nodeNames)?.Equals("0") ?? true)
            {
                AddLine(ModifierTab);
            }
        }

        private void AddPercentLine(XElement body, IEnumerable<string> nodeNames)
        {
            var value = ShellOutValue(body, nodeNames);

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // An unparsable value leaves result at 0 and is skipped like a zero percent.
            decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var result);

            if (result == 0)
            {
                return;
            }

            // The value is treated as a fraction: "0.125" becomes 12.5 and prints as "12.5%". The
            // format "0.##" keeps at most two decimals.
            result = result * 100;
            _stringBuilder.Append(result.ToString("0.##"));
            _stringBuilder.Append(PercentSymbol);
            AppendWhitespace();
        }

        private void AddAmountLine(XElement body, IEnumerable<string> nodeNames)
        {
            var value = ShellOutValue(body, nodeNames);
            // Negatives are normalized before writing, and positive values pass through unchanged.
            value = FixNegativeValue(value);
            AddLine(value);
        }

        /// <summary>
        /// Uses AppendWhitespace, so no second space is added after a value that already ends in
        /// one.
        /// </summary>
        private void AddLine(XElement body, IEnumerable<string> nodeNames)
        {
            var value = ShellOutValue(body, nodeNames);

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            _stringBuilder.Append(value);
            AppendWhitespace();
        }

        /// <summary>
        /// Unlike the XElement overload, this appends the separator unconditionally when separate
        /// is true. With false, the next text joins directly.
        /// </summary>
        private void AddLine(string text, bool separate = true)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            _stringBuilder.Append(text);

            if (separate)
            {
                _stringBuilder.Append(ModifierTab);
            }
        }
        /// <summary>
        /// Follows Element(name) step by step, starting with body's own children. It returns null
        /// as soon as a step is missing, otherwise the text of the last element reached.
        /// </summary>
        private static string ShellOutValue(XElement body, IEnumerable<string> nodeNames)
        {
            var node = body;
            nodeNames.ForEach(n => node = node?.Element(n));
            return node?.Value;
        }

        private static string SeparateByCamelHump(string text)
        {
            // The pattern \B[A-Z] matches a capital that does not start a word, so "FinalTender"
            // becomes "Final Tender" and the leading capital is left alone.
            return Regex.Replace(text, @"(\B[A-Z])", " $1");
        }

        private static string Translate(string text)
        {
            // Strips a leading "Mi" only when a capital or the end follows it. So "MiVoid" becomes
            // "Void" and "Mi" becomes "", while "Mixed" is kept.
            text = Regex.Replace(text, "^Mi(?=[A-Z][0-z]*$|$)", "");

            switch (text)
            {
                case "Vx":
                    return "Void";
                case "Tmed":
                    return "Tender";
                case "TmedVoid":
                    return "TenderVoid";
                case "Dsc":
                    return "Discount";
                case "DscVoid":
                    return "DiscountVoid";
                case "SubTtlTrans":
                    return "Subtotal";
                default:
                    return text;
            }
        }

        /// <summary>
        /// Adds one space unless the text already ends with a space. On an empty builder it always
        /// adds one.
        /// </summary>
        private void AppendWhitespace()
        {
            if (_stringBuilder.Length > 0)
            {
                if (_stringBuilder[_stringBuilder.Length - 1].Equals(' '))
                {
                    return;
                }
            }

            _stringBuilder.Append(ModifierTab);
        }

        /// <summary>
        /// Examples: "(12.50)" gives "-$12.50", "($3.00)" gives "-$3.00" and "-4.00" gives
        /// "-$4.00". Values like "-$4.00" and any non-negative value are returned as is, without
        /// adding a currency sign.
        /// </summary>
        private static string FixNegativeValue(string negativeValue)
        {
            if (string.IsNullOrEmpty(negativeValue))
            {
                return negativeValue;
            }

            if (negativeValue.StartsWith("("))
            {
                var positiveValue = negativeValue.TrimStart('(').TrimEnd(')');

                if (!positiveValue.StartsWith(CurrencySign))
                {
                    positiveValue = $"{CurrencySign}{positiveValue}";
                }

                return $"-{positiveValue}";
            }

            if (negativeValue.StartsWith("-"))
            {
                if (negativeValue.StartsWith("-" + CurrencySign))
                {
                    return negativeValue;
                }

                var positiveValue = negativeValue.TrimStart('-');
                return $"-{CurrencySign}{positiveValue}";
            }

            return negativeValue;
        }
    }
}
