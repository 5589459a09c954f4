/*
 * Record kinds whose indentation mirrors nesting: an export wraps registers, which wrap
 * transactions and back-office transactions, and each bracket has start and end values. Numbers
 * are grouped by block, for example transaction records 10 to 99 and back-office records 200 to
 * 299, with report records 100 to 199 outside the export brackets.
 */
namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions
{
    public enum RecordType
    {
        UNDEFINED = 0,

        /// <summary>
        /// No explicit value, so EXPORT_START is 1 and REGISTER_START is 2.
        /// </summary>
        EXPORT_START,
            REGISTER_START,
                //Начало транзакции
                TRANSACTION_START = 10,

                    // Ценники
                    TAG = 11,

                    // RA
                    RA = 12,

                    // Операции с наличными
                    PAIDOUT = 13,

                    // Различные валюты: IN cash, IN Card, etc
                    PAYMENT = 14,

                    // В случае покупки и перевода 
                    ACCOUNT = 15,

                    // продажа:
                    ITEM = 16,
                    /// <summary>
                    /// Values from here to POSDEAL run on consecutively, 17 to 30.
                    /// </summary>
                    FUEL = 17,
                    DISPENSARY = 18,
                    DISCOUNT = 19,

                    FUELDELIVERY = 20,
                    FUELDIP = 21,
                    FUELHOSE = 22,
                    HOLD = 23,
                    FLOATENTRY = 24,
                    EPAY = 25,
                    LOYALTYCARD = 26,
                    POSVOUCHER = 27,
                    POSDISCOUNT = 28,
                    POSCONDIMENT = 29,
                    POSDEAL = 30,
                //конец транзакции
                TRANSACTION_END = 99,
                //начало транзакции офиса
                BO_TRANSACTION_START = 200,
                    //Аккаунт 
                    BO_ACCOUNT = 215,

                    //Продаваемый товар
                    BO_ITEM = 216,
                //Конец транзакции
                BO_TRANSACTION_END = 299,
            REGISTER_END = 998,
        EXPORT_END = 999,

        /// <summary>
        /// Declared last but numbered between the transaction and back-office blocks.
        /// </summary>
        REPORT_START = 100,
        REPORT_ENTRY = 101,
        REPORT_END = 199
    }
}
