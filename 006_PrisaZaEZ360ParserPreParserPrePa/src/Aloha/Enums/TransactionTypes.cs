using System.ComponentModel;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Enums
{
    /// <summary>
    /// Enums for transaction types
    /// </summary>
    public enum TransactionTypes
    {
        //these are directly associated to an enum in the transaction element
        /// <summary>
        /// Indicates 'Log In', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Performed an employee LOG IN.")]
        LOG_IN = 1,

        /// <summary>
        /// Indicates 'Log Out', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Performed an employee LOG OUT.")]
        LOG_OUT = 2,

        /// <summary>
        /// Indicates 'Clock In', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Performed an employee CLOCK IN.")]
        CLOCK_IN = 3,

        /// <summary>
        /// Indicates 'Clock Out', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Performed an employee CLOCK OUT.")]
        CLOCK_OUT = 4,

        /// <summary>
        /// Indicates 'Break Start', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Performed an employee START BREAK.")]
        BREAK_START = 5,

        /// <summary>
        /// Indicates 'Break End', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Performed an employee END BREAK.")]
        BREAK_END = 6,

        /// <summary>
        /// Indicates 'Open Table Tab', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Opened a table.")]
        OPEN_TABLE_TAB = 7,

        /// <summary>
        /// Indicates 'Add Item', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Added an item to the order.")]
        ADD_ITEM = 8,

        /// <summary>
        /// Indicates 'Cancel Item', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Cancelled an item.")]
        CANCEL_ITEM = 9,

        /// <summary>
        /// Indicates 'Void Item', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Voided an item.")]
        VOID_ITEM = 10,

        /// <summary>
        /// Indicates 'Order Items', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Ordered items.")]
        ORDER_ITEMS = 11,

        /// <summary>
        /// Indicates 'Add Check', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Added a check.")]
        ADD_CHECK = 13,

        /// <summary>
        /// Indicates 'Print Check', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Printed a check.")]
        PRINT_CHECK = 15,

        /// <summary>
        /// Indicates 'Close Check', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Closed the check.")]
        CLOSE_CHECK = 22,

        /// <summary>
        /// Indicates 'Reopen Check', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Reopened a check.")]
        REOPEN_CHECK = 23,

        /// <summary>
        /// Indicates 'Recall Check', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Recalled a check.")]
        RECALL_CHECK = 24,

        /// <summary>
        /// Indicates 'Select Order', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Selected an order.")]
        SELECT_ORDER = 25,

        /// <summary>
        /// Indicates 'Apply Payment', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Applied the payment.")]
        APPLY_PAYMENT = 26,

        /// <summary>
        /// Indicates 'Authorize Payment', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Authorized the payment type.")]
        AUTHORIZE_PAYMENT = 27,

        /// <summary>
        /// Indicates 'Decline Payment', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Declines the payment type.")]
        DECLINE_PAYMENT = 28,

        /// <summary>
        /// Indicates 'Adjust Payment', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Adjusts the payment.")]
        ADJUST_PAYMENT = 30,

        /// <summary>
        /// Indicates 'Delete Payment', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Deletes a payment.")]
        DELETE_PAYMENT = 31,

        /// <summary>
        /// Indicates 'Apply Promo', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Applied a promotion.")]
        APPLY_PROMO = 32,

        /// <summary>
        /// Indicates 'Apply Comp', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Applied a comp.")]
        APPLY_COMP = 33,

        /// <summary>
        /// Indicates 'Delete Promo', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Deleted a promotion.")]
        DELETE_PROMO = 34,

        /// <summary>
        /// Indicates 'Paid Out', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Paid Out a payment.")]
        PAID_OUT = 41,

        /// <summary>
        /// Indicates 'Checkout', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Was check out.")]
        CHECKOUT = 42,

        /// <summary>
        /// Indicates 'Print Checkout', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Printed the check out.")]
        PRINT_CHECKOUT = 43,

        /// <summary>
        /// Indicates 'No Sale', directly used in Transaction elements (regular int rather than string) TransList subelement type
        /// </summary>
        [Description("Used the no sale option.")]
        NO_SALE = 46,

        //The following are 'overflow' oriented types.  These don't have an associated element within transaction, but are 
        //written as a sub element inside the order details.

        /// <summary>
        /// Indicates 'Tax', which is used in 'Taxable (Label)'.  This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("TAX:")]
        TAX = 47,

        /// <summary>
        /// Indicates 'Balance Due', which is used in 'Balance Due:_'.  This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("BALANCE DUE:")]
        BALANCE_DUE = 48,

        /// <summary>
        /// Indicates 'Subtotal', which is used in '(Pkg) Subtotal:_'.  This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("Subtotal:")]
        SUBTOTAL = 49,

        /// <summary>
        /// Indicates 'Current Time', which can be used in print check, close check, etc.Keywords: ENDORSE, PRINT_CHECK_1, etc.This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("Current Time(of above action)")]
        CURRENT_TIME = 54,

        /// <summary>
        /// Indicates 'Report Ran', basically end of day / etc.Examples: ZERO EOD, Zero Report, XEOD, Swept X Report'.  This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("Report has just been run.")]
        REPORT_RAN = 55,

        /// <summary>
        /// Indicates 'Drawer Assignment', but used as a general tendering.  Can be checkedin / out / cash in - any tendering option.  This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("Assigned to a drawer / tendering option.")]
        ASSIGN_DRAWER = 56,

        /// <summary>
        /// Indicates 'Change Due', usually associated with a NO_SALE option.  This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("CHANGE DUE:")]
        CHANGE_DUE = 57,

        /// <summary>
        /// Indicates 'Total', which is used in 'Check Header _ total _ XXX.XX' used directly to show the total paid for the check.  This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("Total")]
        TOTAL = 59,

        /// <summary>
        /// Indicates 'Full EOD - Report Ran / Total - Check Header - End of Day', which occurs simultaneously when a FULL EOD is run.  This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("Has executed FULL EOD")]
        SIXTY_ONE = 61,

        /// <summary>
        /// Indicates 'Swept X Report - Report Ran / Total - Check Header - Sweep X Report', we only care about the total summation to be passed around.  This is ONLY used as overflow (TEXT_BODY) rather than in Transaction elements TransList subelement
        /// </summary>
        [Description("Has executed SWEPT X REPORT")]
        SIXTY_TWO = 62
    }
}
