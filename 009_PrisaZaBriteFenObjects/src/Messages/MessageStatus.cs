/*
 * Status codes for a message, grouped by numeric range: values below 1000 describe progress, the
 * 1000s parser failures, the 2000s database write failures per entity kind, and the 3000s
 * pre-parser failures. Because each group sits in its own thousand, a code's range alone tells
 * which stage it belongs to; 2010, for example, falls in the database range.
 */
namespace PrisaZa.BriteFen.Objects.Messages
{
    public enum MessageStatus
    {
        /// <summary>
        /// PROCESSING is 0, so an unset status reads as processing; the progress values 0, 1 and 5
        /// leave gaps and are not a contiguous sequence.
        /// </summary>
        PROCESSING = 0,
        PARSED = 1,
        WAITING = 5,
        /// <summary>
        /// Parser failures run from 1000 to 1022 with no gaps, so the next free value in this block
        /// is 1023.
        /// </summary>
        PARSER_ERROR_INVALID_XML = 1000,
        PARSER_ERROR_NO_LOCATION = 1001,
        PARSER_ERROR_NO_REGISTER = 1002,
        PARSER_ERROR_NO_TRANSACTION_TYPE_ATTRIBUTE = 1003,
        PARSER_ERROR_UNKNOWN_TRANSACTION_TYPE = 1004,
        PARSER_ERROR_NO_TRANSACTION_NUMBER_ATTRIBUTE = 1005,
        PARSER_ERROR_TRANSACTION_NUMBER_ATTRIBUTE_IS_EMPTY = 1006,
        PARSER_ERROR_NO_TRANSACTION_DATE_ATTRIBUTE = 1007,
        PARSER_ERROR_TRANSACTION_DATE_ATTRIBUTE_IS_EMPTY = 1008,
        PARSER_ERROR_NO_PRODUCT_PLU_ATTRIBUTE = 1009,
        PARSER_ERROR_DUPLICATE_DATA = 1010,
        PARSER_ERROR_ACTION_WITHOUT_TRANSACTION = 1011,
        PARSER_ERROR_NO_TRANSACTION_XML = 1012,
        PARSER_ERROR_NO_REGISTER_NUMBER_ATTRIBUTE = 1013,
        PARSER_ERROR_REGISTER_NUMBER_ATTRIBUTE_IS_EMPTY = 1014,
        PARSER_ERROR_NO_LOCATION_NUMBER_ATTRIBUTE = 1015,
        PARSER_ERROR_LOCATION_NUMBER_ATTRIBUTE_IS_EMPTY = 1016,
        PARSER_ERROR_NO_TRANSACTION_ID_ATTRIBUTE = 1017,
        PARSER_ERROR_NO_PARENT_TRANSACTION_ID_ATTRIBUTE = 1018,
        PARSER_ERROR_CONVERSION_FAILED = 1019,
        PARSER_ERROR_INVALID_JSON = 1020,
        PARSER_ERROR_RECEIPT_GENERATION_FAILURE = 1021,
        PARSER_ERROR_BUSINESS_DAY_KEY_OUT_OF_RANGE = 1022,

        /// <summary>
        /// Database write failures run 2000 to 2019, one per kind of written entity.
        /// </summary>
        DB_ERROR_WRITE_NEW_EMPLOYEES = 2000,
        DB_ERROR_WRITE_NEW_PRODUCT_SUBCATEGORIES = 2001,
        DB_ERROR_WRITE_NEW_PRODUCT_CATEGORIES = 2002,
        DB_ERROR_WRITE_NEW_PRODUCTS = 2003,
        DB_ERROR_WRITE_NEW_PAYMENTS = 2004,
        DB_ERROR_WRITE_NEW_TAXES = 2005,
        DB_ERROR_WRITE_NEW_DISCOUNT_CATEGORIES = 2006,
        DB_ERROR_WRITE_NEW_DISCOUNTS = 2007,
        DB_ERROR_WRITE_NEW_LOCATION_PRODUCTS = 2008,
        DB_ERROR_WRITE_NEW_LOCATION_DISCOUNTS = 2009,
        DB_ERROR_WRITE_NEW_TRANSACTIONS = 2010,
        DB_ERROR_WRITE_NEW_REGISTERS = 2011,
        DB_ERROR_WRITE_NEW_MANAGERS = 2012,
        DB_ERROR_WRITE_NEW_ACTIONS = 2013,
        DB_ERROR_WRITE_NEW_LOCATIONS = 2014,
        DB_ERROR_WRITE_NEW_CONTROLLERS = 2015,
        DB_ERROR_WRITE_NEW_ATTENDANCES = 2016,
        DB_ERROR_WRITE_NEW_CASHOPERATIONS = 2017,
        DB_ERROR_WRITE_NEW_LOCATION_PAYMENTS = 2018,
        DB_ERROR_WRITE_NEW_SENSOR_EVENTS = 2019,
        /// <summary>
        /// Pre-parser failures start at 3000 and run to 3012 with no gaps.
        /// </summary>
        PREPARSER_ERROR_DUPLICATE_DATA = 3000,
        PREPARSER_ERROR_INVALID_XML = 3001,
        PREPARSER_ERROR_NOT_OUTPUT_DATA = 3002,
        PREPARSER_ERROR_NOT_SUPPORTED_DATA = 3003,
        PREPARSER_ERROR_NO_REGISTER = 3004,
        PREPARSER_ERROR_NO_EMPLOYEE = 3005,
        PREPARSER_ERROR_DISC_ACCESS = 3006,
        PREPARSER_ERROR_NOT_SUPPORTED_MESSAGE_TYPE = 3007,
        PREPARSER_ERROR_UNKNOWN_MESSAGE_TYPE = 3008,
        PREPARSER_ERROR_INVALID_JSON = 3009,
        PREPARSER_ERROR_UNKNOWN_PREPARSER_TYPE = 3010,
        PREPARSER_ERROR_INVAILD_INPUT_DATA = 3011,
        PREPARSER_ERROR_NOT_SPECIFIC_PARSER_DATA = 3012
    }
}
