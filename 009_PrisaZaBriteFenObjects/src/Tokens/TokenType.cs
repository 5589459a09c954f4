/*
 * Token kinds that are serialized to JSON by name rather than number, because of the
 * StringEnumConverter attribute. Values run in one unbroken sequence from 0 to 59, split into PAR
 * message tokens (1 to 8), a LINE_NOT_PARSED marker at 9, PAR line tokens (10 to 34) and Verifone
 * tokens (35 to 59).
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaZa.BriteFen.Objects.Tokens
{
    /// <summary>
    /// Renaming a member changes the JSON text written and read for it, since the converter uses
    /// the member name.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TokenType
    {
        // Каждое место будет указывать тип токена для записи его в данной форме

        UNKNOWN = 0,
        PAR_MESSAGE_ORDER_SALE = 1,
        PAR_MESSAGE_ORDER_VOID = 2,
        PAR_MESSAGE_ORDER_TIMECLOCK = 3,
        PAR_MESSAGE_ITEM_CORRECTION = 4,
        PAR_MESSAGE_CLOCK_IN = 5,
        PAR_MESSAGE_CLOCK_OUT = 6,
        PAR_MESSAGE_BREAK_OUT = 7,
        PAR_MESSAGE_BREAK_IN = 8,

        /// <summary>
        /// LINE_NOT_PARSED carries no vendor prefix, unlike its neighbours on either side.
        /// </summary>
        LINE_NOT_PARSED = 9,
        PAR_LINE_NUMBER = 10,
        PAR_LINE_NUMBER_AND_DATE_TIME = 11,
        PAR_LINE_EMPLOYEE = 12,
        PAR_LINE_REGISTER = 13,
        PAR_LINE_REGISTER_AND_EMPLOYEE = 14,
        PAR_LINE_COMMENT = 15,
        PAR_LINE_SEPARATOR = 16,
        PAR_LINE_PRODUCT_ITEM = 17,
        PAR_LINE_PRODUCT_DELETED_ITEM = 18,
        PAR_LINE_DISCOUNT_ITEM = 19,
        PAR_LINE_QUALIFIER_ITEM = 20,
        PAR_LINE_ADJ_TOTAL = 21,
        PAR_LINE_TAX = 22,
        PAR_LINE_GRAND_TOTAL = 23,
        PAR_LINE_PAYMENT = 24,
        PAR_LINE_CHANGE = 25,
        PAR_LINE_SUBTOTAL = 26,
        PAR_LINE_ACCOUNT = 27,
        PAR_LINE_CARD_NAME = 28,
        PAR_LINE_CLOCK_IN = 29,
        PAR_LINE_CLOCK_OUT = 30,
        PAR_LINE_BREAK_IN = 31,
        PAR_LINE_BREAK_OUT = 32,
        PAR_LINE_EMPLOYEE_TC = 33,
        PAR_LINE_REGISTER_TC = 34,

        /// <summary>
        /// Verifone tokens continue the numbering straight on from the PAR line group, starting at
        /// 35.
        /// </summary>
        VERIFONE_TRANSACTION_FOOTER = 35,
        VERIFONE_CASHIER = 36,
        VERIFONE_NOSALE = 37,
        VERIFONE_PAYOUT = 38,
        VERIFONE_PAYOUT_AMOUNT = 39,
        VERIFONE_PAYOUT_REPORT = 40,
        VERIFONE_CASH_OPERATION = 41,
        VERIFONE_TOTAL = 42,
        VERIFONE_PAYMENT = 43,
        VERIFONE_ITEM = 44,
        VERIFONE_VOID_TICKET = 45,
        VERIFONE_ALARM = 46,
        VERIFONE_ID_CHECK = 47,
        VERIFONE_OLD_DATE = 48,
        VERIFONE_SUSPEND = 49,
        VERIFONE_RECALL = 50,
        VERIFONE_REFUND = 51,
        VERIFONE_DIVISION = 52,
        VERIFONE_AUTH = 53,
        VERIFONE_ENTERING_CASH_OP = 54,
        VERIFONE_TRASH = 55,
        VERIFONE_DATA_WITH_REGISTER = 56,
        VERIFONE_PAYOUT_LOTTERY_POSITIVE = 57,
        VERIFONE_PAYOUT_LOTTERY_NEGATIVE = 58,
        VERIFONE_PAYOUT_LOTTERY_NEGATIVE_SUBWAY = 59
    }
}
