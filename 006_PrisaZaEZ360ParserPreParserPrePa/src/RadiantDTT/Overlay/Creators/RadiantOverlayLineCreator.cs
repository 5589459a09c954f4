/*
 * Turns parsed register events into readable overlay text, one StringBuilder line at a time.
 * CreateLineOpener clears the builder and writes the spaced event name, so it must run before the
 * event-specific method that appends that event's fields. Most field methods pull key=value pairs
 * from the message body with a regex whose value part stops at a comma, and they write nothing
 * unless the expected number of matches is found. Matches come back in the order they appear in
 * the body, not the order of the pattern's alternatives, so index-based access depends on the
 * body's field order. The item methods also return a product record.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Creators.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions;
using EventType = PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums.EventType;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Creators
{
    internal class RadiantOverlayLineCreator : IRadiantOverlayLineCreator
    {
        /// <summary>
        /// Written between the event number and the register number on each total line.
        /// </summary>
        private const string TerminalIndicator = "T";
        /// <summary>
        /// Single-space parameter that CreateSideItemLine writes before the item fields.
        /// </summary>
        private const string ModifierTab = " ";

        #region RadiantOverlayLineCreator Members

        public void CreateStartTranLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            // The value class [0-z/\- .:] spans the ASCII range from '0' to 'z' plus a few listed
            // characters but not the comma, so a value ends at the next comma. Only a body with
            // exactly one OperatorName match adds the name.
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(OperatorName)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            if (matchCollection.Count == 1)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value);
            }
        }

        /// <summary>
        /// Writes nothing, so the line holds only the opener's event name.
        /// </summary>
        public void CreateCollectTranLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
        }

        public void CreateChangeDestLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            // Appends the destination only when exactly one Destination field is present.
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(Destination)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            if (matchCollection.Count == 1)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value);
            }
        }

        public void CreateEndTranLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            // Every ",," pair is deleted from the body before matching, and the captured name is
            // trimmed.
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body.Replace(",,", ""), @"(OperatorName)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            if (matchCollection.Count == 1)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value.Trim());
            }
        }

        public void CreateTotalLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(SubtotalAmount|TaxAmount|TotalAmount)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            // All three amounts are required and are read by position, so the body must list
            // SubtotalAmount, TaxAmount and TotalAmount in that order. For example,
            // "SubtotalAmount=9.00,TaxAmount=0.72,TotalAmount=9.72" yields three lines, each
            // ending with the event number, T and the register.
            if (matchCollection.Count == 3)
            {
                stringBuilder.Append("Subtotal ");
                stringBuilder.AddAmountToLine(matchCollection[0].Groups[2].Value.Trim());
                stringBuilder.AddParamToLine(radiantEvent.Number.ToString());
                stringBuilder.AddParamToLine(TerminalIndicator, false);
                stringBuilder.AddParamToLine(radiantEvent.Register.ToString());
                // AppendLine separates the three lines, and the Total line gets no trailing line
                // break.
                stringBuilder.AppendLine();

                stringBuilder.Append("Tax ");
                stringBuilder.AddTotalAmountToLine(matchCollection[1].Groups[2].Value.Trim());
                stringBuilder.AddParamToLine(radiantEvent.Number.ToString());
                stringBuilder.AddParamToLine(TerminalIndicator, false);
                stringBuilder.AddParamToLine(radiantEvent.Register.ToString());
                stringBuilder.AppendLine();

                stringBuilder.Append("Total ");
                stringBuilder.AddAmountToLine(matchCollection[2].Groups[2].Value.Trim());
                stringBuilder.AddParamToLine(radiantEvent.Number.ToString());
                stringBuilder.AddParamToLine(TerminalIndicator, false);
                stringBuilder.AddParamToLine(radiantEvent.Register.ToString());
            }
        }

        public void CreatePaymentLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            // This class also admits '$', which lies below '0' in ASCII. Exactly five fields are
            // required; the second and third matches in body order are written as tender name and
            // amount, while the operator and totals only count toward the five.
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(OperatorName|TenderDescription|UnitPrice|SubtotalAmount|TotalAmount)=[ ]*([0-z/\- .:$]+)", RegexOptions.IgnoreCase);
            if (matchCollection.Count == 5)
            {
                string paymentName = matchCollection[1].Groups[2].Value.Trim();
                stringBuilder.AddParamToLine(paymentName);
                stringBuilder.AddAmountToLine(matchCollection[2].Groups[2].Value.Trim());
            }
        }

        public void CreateRegisterOperationLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(OperatorName)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            if (matchCollection.Count == 1)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value.Trim());
            }
        }

        public void CreateMiscLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(Description|UnitPrice)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            // The first match is written as text, and a second match is added as an amount only
            // when both fields are present. A body with only UnitPrice therefore writes the price
            // as plain text.
            if (matchCollection.Count >= 1)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value.Trim());

                if (matchCollection.Count == 2)
                {
                    stringBuilder.AddAmountToLine(matchCollection[1].Groups[2].Value.Trim());
                }
            }
        }

        public void CreateReprintLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(RePrintReceipt)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            if (matchCollection.Count == 1)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value.Trim());
            }
        }

        public void CreateBreakLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            // Both values are written in the order they appear in the body.
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(OperatorName|BreakStatus)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            if (matchCollection.Count == 2)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value.Trim());
                stringBuilder.AddParamToLine(matchCollection[1].Groups[2].Value.Trim());
            }
        }

        public void CreateSvcLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(OperatorName|SVCBalance|SVCStatus)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            // The second match goes to the amount helper, so the balance lands in the amount slot
            // only when the body order is OperatorName, SVCBalance, SVCStatus.
            if (matchCollection.Count == 3)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value.Trim());
                stringBuilder.AddTotalAmountToLine(matchCollection[1].Groups[2].Value.Trim());
                stringBuilder.AddParamToLine(matchCollection[2].Groups[2].Value.Trim());
            }
        }

        public void CreateLineOpener(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            // Clearing here makes each line start empty even when the same builder is passed in
            // again.
            stringBuilder.Clear();
            stringBuilder.Append(GetEventName(radiantEvent));
            stringBuilder.AddWhitespace();
        }

        public void Create2PartOfRemoveItemLine(RadiantEvent radiantEvent, string name, StringBuilder stringBuilder)
        {
            // The name comes from the caller, which gets the item number from
            // Create1PartOfRemoveItemLine.
            stringBuilder.AddParamToLine(name);
        }

        public void CreateTimeClockTranLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body.Replace(",,", ""), @"(OperatorName)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            if (matchCollection.Count == 1)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value.Trim());
            }
            // The event date is appended even when no operator name was found.
            stringBuilder.AddParamToLine(radiantEvent.Date.ToString("MM/dd/yyyy HH:mm:ss"));
        }

        public void CreateCashDrawerLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body.Replace(",,", ""), @"(OperatorName)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            if (matchCollection.Count == 1)
            {
                stringBuilder.AddParamToLine(matchCollection[0].Groups[2].Value.Trim());
            }
        }

        public void CreateChangeLine(RadiantEvent radiantEvent, StringBuilder stringBuilder, decimal totalDiff)
        {
            // Invariant culture keeps a dot as the decimal separator, so 2.50M becomes "2.50"
            // whatever the machine's locale.
            stringBuilder.AddAmountToLine(totalDiff.ToString(CultureInfo.InvariantCulture));
        }

        public int Create1PartOfRemoveItemLine(RadiantEvent radiantEvent)
        {
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(ItemNumber)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            // Returns 0 unless there is exactly one ItemNumber field. A value that is not an
            // integer after trimming makes int.Parse throw FormatException.
            return matchCollection.Count == 1 ? int.Parse(matchCollection[0].Groups[2].Value.Trim()) : 0;
        }

        public RadiantOverlayProduct CreateItemLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            RadiantOverlayProduct radiantOverlayProduct = null;
            MatchCollection matchCollection = Regex.Matches(radiantEvent.Message.Body, @"(ItemNumber|Description|ExtendedPrice|Quantity)=[ ]*([0-z/\- .:]+)", RegexOptions.IgnoreCase);
            // All four fields are required and read by position, so the body must list ItemNumber,
            // Description, ExtendedPrice and Quantity in that order. The line itself is written as
            // quantity, description, then extended price. When the count differs the method
            // returns null, which RadiantOverlayCollection.AddProduct ignores.
            if (matchCollection.Count == 4)
            {
                stringBuilder.AddQuantityToLine(matchCollection[3].Groups[2].Value.Trim());
                stringBuilder.AddParamToLine(matchCollection[1].Groups[2].Value.Trim());
                stringBuilder.AddAmountToLine(matchCollection[2].Groups[2].Value.Trim());
                radiantOverlayProduct =
                    new RadiantOverlayProduct
                    {
                        Number = int.Parse(matchCollection[0].Groups[2].Value.Trim()),
                        Name = matchCollection[1].Groups[2].Value.Trim()
                    };
            }
            return radiantOverlayProduct;
        }

        public RadiantOverlayProduct CreateSideItemLine(RadiantEvent radiantEvent, StringBuilder stringBuilder)
        {
            // The modifier tab is written first, and the side item is then parsed exactly like a
            // main item.
            stringBuilder.AddParamToLine(ModifierTab);
            return CreateItemLine(radiantEvent, stringBuilder);
        }

        #endregion

        #region Utilities

        private static string GetEventName(RadiantEvent radiantEvent)
        {
            switch (radiantEvent.EventType)
            {
                case EventType.Sod:
                    return "SOD";

                case EventType.SvcBalanceInquiry:
                    return "Svc Balance Inquiry";

                case EventType.TaxExemptOFF:
                    return "Tax Exempt OFF";

                case EventType.TaxExemptON:
                    return "Tax Exempt ON";

                default:
                    // Inserts a space before each capital that follows another word character, so
                    // "CashDrawerOpen" becomes "Cash Drawer Open", while a description like
                    // "TaxExemptON" would become "Tax Exempt O N".
                    return Regex.Replace(radiantEvent.Description, @"(\B[A-Z])", " $1");
            }
        }

        #endregion
    }
}
