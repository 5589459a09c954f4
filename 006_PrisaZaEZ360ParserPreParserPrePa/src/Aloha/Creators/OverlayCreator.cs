/*
 * Turns one SpyMessage into an AlohaOverlay whose Body is a single line of text describing the
 * transaction. CreateOverlay first copies the terminal ID, the check ID and the last action date
 * into the overlay. It then switches on TransactionType and joins a fixed label with selected
 * attributes of the message body, usually ending with " T" and the terminal ID. Amounts are parsed
 * with the invariant culture and written back with two decimals. A null message or an unlisted
 * transaction type yields null, a small set of recognised types yields an overlay with an empty
 * Body, and the isReopened flag changes only the VOID_ITEM prefix.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;
using System;
using System.Globalization;
using System.Text;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Creators
{
    // OverlayCreator class is used to format transaction data for the receipt/overlay.
    internal class OverlayCreator : IOverlayCreator
    {
        /// <summary>
        /// Returns null for a null message or an unrecognised transaction type, and otherwise a
        /// newly built overlay. Each call uses its own StringBuilder and reads only the given
        /// message, so nothing is shared between calls. Every attribute read goes through Body?.,
        /// so a null Body or a missing attribute turns a text field into an appended null, which
        /// adds nothing. In every case that formats an Amount, though, a null Body or a missing
        /// Amount makes decimal.Parse throw, and the exception leaves the method with no overlay
        /// returned.
        /// </summary>
        public AlohaOverlay CreateOverlay(SpyMessage spyMessage, bool isReopened)
        {
            // Without a message there is nothing to overlay.
            if (spyMessage == null) { return null; }

            // Creating a new overlay object
            AlohaOverlay overlay = new AlohaOverlay()
            {
                RegisterId = spyMessage.Body?.Attribute("TerminalID")?.Value,
                TransactionId = spyMessage.Body?.Attribute("CheckID")?.Value,
                LocalDateTime = spyMessage.LastActionDate
            };

            // The switch matches this string exactly and case-sensitively. A null TransactionType
            // matches no case label, falls to default and makes the method return null.
            var action = spyMessage.TransactionType;

            // Clear out the buffer
            var sb = new StringBuilder().Clear();

            // Here is where the actual overlay is built based off of the transaction type. 
            switch (action)
            {
                // Reads the TableID attribute, which only this case uses. TableID 12, CheckID
                // 1045, Amount 23.5 and TerminalID 4 give "Accept Table From 12 To 1045 $23.50 "
                // followed by the employee name and " T4".
                case "ACCEPT_TABLE":
                    sb.Append("Accept Table From ");
                    sb.Append(spyMessage.Body?.Attribute("TableID")?.Value);
                    sb.Append(" To ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" $");
                    // The invariant culture makes a period the decimal separator expected in the
                    // input. ToString("0.00") then pads or rounds to two places, so "7" becomes
                    // "7.00" and "12.5" becomes "12.50". No culture is passed to ToString, so the
                    // separator in the output follows the current culture. A missing or
                    // non-numeric Amount throws here, and the same holds in every case below that
                    // formats an Amount.
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // The shortest check line: CheckID 1002 with TerminalID 3 gives "Add Check 1002
                // T3".
                case "ADD_CHECK":
                    sb.Append("Add Check ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Item lines have no label and start with the quantity. Quantity 2, Description
                // Fries, Amount 5.5, CheckID 1002 and TerminalID 3 give "2 Fries $5.50 1002 T3".
                // Quantity is copied as text and is never parsed.
                case "ADD_ITEM":
                    sb.Append(spyMessage.Body?.Attribute("Quantity")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Payment adjustments show the manager name and the amount but no check ID.
                case "ADJUST_PAYMENT":
                    sb.Append("Adjust Pmt ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Comps have no label and no amount: the description comes first, then the manager
                // name and the terminal.
                case "APPLY_COMP":
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Payments are labelled "Tender" and followed by the payment description, the
                // amount and the check. For example, "Tender Cash $20.00 1002 T3".
                case "APPLY_PAYMENT":
                    sb.Append("Tender ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Only this case wraps the amount in parentheses, as in "Apply Promo Happy Hour
                // ($2.00) 1002 T3".
                case "APPLY_PROMO":
                    sb.Append("Apply Promo ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" ($");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(") ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Drawer assignment, like CHECKOUT, CLEAR_PASSWORD, DELETE_CLOCKOUT and
                // PRINT_CHECKOUT, uses the layout "label employee manager Tterminal".
                case "ASSIGN_DRAWER":
                    sb.Append("Assign Drawer ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // The label has no trailing space because " T" supplies it, so the body reads
                // "Authorize Payment T3". DECLINE_PAYMENT, REPORT_RAN and TAX_EXEMPT follow the
                // same pattern.
                case "AUTHORIZE_PAYMENT":
                    sb.Append("Authorize Payment");
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // BALANCE_DUE, CHANGE_DUE, SUBTOTAL, TAX and TOTAL share the layout "label $amount
                // check Tterminal". For example, Amount 41 with CheckID 1002 gives "Balance Due
                // $41.00 1002 T3".
                case "BALANCE_DUE":
                    sb.Append("Balance Due $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Break and clock lines append the Time attribute exactly as received. Unlike
                // Amount, it is neither parsed nor reformatted, so its format is whatever the
                // message carries.
                case "BREAK_END":
                    sb.Append("End Break ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Time")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "BREAK_START":
                    sb.Append("Start Break ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Time")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Same layout as ADD_ITEM with a "Cx-Item " prefix. VOID_ITEM also produces this
                // prefix when isReopened is false, so the two types then give identical text.
                case "CANCEL_ITEM":
                    sb.Append("Cx-Item ");
                    sb.Append(spyMessage.Body?.Attribute("Quantity")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Change due uses the totals layout, with the amount placed before the check ID.
                case "CHANGE_DUE":
                    sb.Append("Change Due $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "CHECKOUT":
                    sb.Append("CheckOut ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "CLEAR_PASSWORD":
                    sb.Append("Clear Password ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "CLOCK_IN":
                    sb.Append("Clock In ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Time")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "CLOCK_OUT":
                    sb.Append("Clock Out ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Time")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Closing a check shows only the check and the terminal, not the amount.
                case "CLOSE_CHECK":
                    sb.Append("Close Check ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Declined payments carry no amount or check ID, only the fixed text and the
                // terminal.
                case "DECLINE_PAYMENT":
                    sb.Append("Decline Payment");
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "DELETE_CLOCKOUT":
                    sb.Append("Delete Clockout ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Deleted payments list the manager before the payment description and carry no
                // amount.
                case "DELETE_PAYMENT":
                    sb.Append("Delete Pmt ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Same layout as APPLY_PROMO, except the amount has no parentheses.
                case "DELETE_PROMO":
                    sb.Append("Delete Promo ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Forced authorisations show only the approving manager and the terminal.
                case "FORCE_AUTHORIZATION":
                    sb.Append("Force Auth ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Here the amount comes after the check ID and is followed directly by " T", as in
                // "Get Check 1002 $41.00 T3".
                case "GET_CHECK":
                    sb.Append("Get Check ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Log in and log out show only the employee and the terminal, with no time.
                case "LOG_IN":
                    sb.Append("Log In ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "LOG_OUT":
                    sb.Append("Log Out ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Moves list the fields in this fixed order: check, employee, manager, quantity,
                // description, amount, terminal. Any missing text field still leaves its
                // separating space, so the line can show doubled spaces.
                case "MOVE_ITEMS":
                    sb.Append("Move ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Quantity")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // NO_SALE is rendered as "Drawer Open" plus the manager. The separate DRAWER_OPEN
                // type further down produces an empty body instead.
                case "NO_SALE":
                    sb.Append("Drawer Open ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Open items put the manager before the quantity, unlike ADD_ITEM, and omit the
                // check ID.
                case "OPEN_ITEM":
                    sb.Append("Open Item ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Quantity")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Paid-in and paid-out lines share one layout and differ only in the "Cash In" and
                // "Cash Out" labels.
                case "PAID_IN":
                    sb.Append("Cash In ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "PAID_OUT":
                    sb.Append("Cash Out ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Printing a checkout uses the same employee-then-manager layout as CHECKOUT with
                // a "Prt" prefix.
                case "PRINT_CHECKOUT":
                    sb.Append("Prt CheckOut ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Recalling a check includes the manager and the amount, with the amount placed
                // before the terminal.
                case "RECALL_CHECK":
                    sb.Append("Recall Check ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Refunded items add the manager ahead of the ADD_ITEM fields, as in "Refund Item
                // " plus the manager, then "1 Soup $4.00 1002 T3".
                case "REFUND_ITEMS":
                    sb.Append("Refund Item ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Quantity")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Order refunds and VOID_ORDER carry the check, the manager and a description but
                // no amount, so a missing Amount cannot throw in these cases.
                case "REFUND_ORDER":
                    sb.Append("Refund Order ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Reopening a check shows the check and the manager. The isReopened flag is
                // supplied by the caller and is not derived from this case.
                case "REOPEN_CHECK":
                    sb.Append("Reopen Check ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "REPORT_RAN":
                    sb.Append("Run Report");
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Returning a check uses the GET_CHECK layout with an abbreviated "Rtn Check"
                // label.
                case "RETURN_CHECK":
                    sb.Append("Rtn Check ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Order selection shows only the check and the terminal.
                case "SELECT_ORDER":
                    sb.Append("Select Ord ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Item splits show the check, the employee and a description, with no quantity or
                // amount.
                case "SPLIT_ITEM":
                    sb.Append("Split Item ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "SUBTOTAL":
                    sb.Append("Subtotal $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "TAX":
                    sb.Append("Tax $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "TAX_EXEMPT":
                    sb.Append("Tax Exempt");
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "TOTAL":
                    sb.Append("Total $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Check and table transfers share one layout: check, employee, manager, then the
                // amount and the terminal.
                case "TRANSFER_CHECK":
                    sb.Append("Transfer Check ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "TRANSFER_TABLE":
                    sb.Append("Transfer Table ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("EmployeeName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                case "VOID_ITEM":
                    // isReopened only matters in this case. True gives a "Del-Item " prefix and
                    // false gives "Cx-Item ". The rest of the line matches CANCEL_ITEM.
                    if (isReopened)
                    {
                        sb.Append("Del-Item ");
                    }
                    else
                    {
                        sb.Append("Cx-Item ");
                    }
                    sb.Append(spyMessage.Body?.Attribute("Quantity")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" $");
                    sb.Append(decimal.Parse(spyMessage.Body?.Attribute("Amount")?.Value, CultureInfo.InvariantCulture).ToString("0.00"));
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // A voided order shows the check, the manager and a description, with no amount.
                case "VOID_ORDER":
                    sb.Append("Void-Order ");
                    sb.Append(spyMessage.Body?.Attribute("CheckID")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("ManagerName")?.Value);
                    sb.Append(" ");
                    sb.Append(spyMessage.Body?.Attribute("Description")?.Value);
                    sb.Append(" T");
                    sb.Append(spyMessage.Body?.Attribute("TerminalID")?.Value);
                    break;
                // Any transaction type not listed ends here, and the method returns null without
                // building an overlay, which a caller sees the same way as a null message.
                // Although default is placed before the last group of labels, every case label is
                // tried first, so those types never reach it.
                default:
                    return null;
                // Known transaction types that get an empty overlay body.
                case "APPLY_GRAT":
                case "CURRENT_TIME":
                case "DELETE_COMP":
                case "DELETE_GRAT":
                case "DRAWER_CLOSED":
                case "DRAWER_OPEN":
                case "HOLD_ITEM":
                case "PRINT_CHECK":
                    // Breaking here with nothing appended leaves the builder empty. These types
                    // still get an overlay with the IDs and the time set, but with an empty Body,
                    // unlike default.
                    break;
            }

            // ToString on an empty builder yields an empty string, never null, so every overlay
            // returned from here has a non-null Body.
            overlay.Body = sb.ToString();
            return overlay;
        }

        // Empty constructor.
        public OverlayCreator() { }
    }
}
