namespace PrisaZa.BriteFen.Objects.Transactions
{
    /// <summary>
    /// Value 7 is unassigned. Do not reuse it, because the values are explicit and stored.
    /// </summary>
    public enum TransactionType
    {
        /// <summary>
        /// Неизвестная транзакция
        /// </summary>
        UNDEFINED = 0,
        /// <summary>
        /// Обычная продажа
        /// </summary>
        SALE= 1,
        /// <summary>
        /// Вложение наличных в кассу
        /// </summary>
        CASHIN = 2,
        /// <summary>
        /// Сброс наличных из кассы
        /// </summary>
        CASHDROP = 3,
        /// <summary>
        /// Транзакция доставки
        /// </summary>
        DELIVERY = 4,
        /// <summary>
        /// Операция выплаты
        /// </summary>
        PAIDOUT = 5,
        /// <summary>
        /// Транзакция по открытию кассового ящика
        /// </summary>
        NOSALE = 6,
        /// <summary>
        /// Учебная транзакция
        /// </summary>
        TRAINING = 8,
        /// <summary>
        /// Продажа с корректировкой: первичная продажа корректируется в случае возврата товара, например
        /// </summary>
        SALE_ADJUSTMENT = 9,
        /// <summary>
        /// Транзакция независимого перевода денег между чекингом/кредитом карточки
        /// </summary>
        USAGE_ADJUSTMENT = 10,
        /// <summary>
        /// Операция возврата товара
        /// </summary>
        REFUND = 11,
        /// <summary>
        /// Операция отмены
        /// </summary>
        VOID = 12,
        /// <summary>
        /// Операция по корректировке позиций
        /// </summary>
        ITEM_CORRECTION = 13,

        /// <summary>
        /// Возврат товара, не был при предвариательной транзакции оплачен наличными
        /// </summary>
        VOIDED_REFUND = 14,

        /// <summary>
        /// Терминальная операция
        /// </summary>
        TERMINAL_OPERATION = 15,

        /// <summary>
        /// Операция снятия денег из торгового автомата
        /// </summary>
        CASHOUT = 16,

        /// <summary>
        /// Кладем деньги на счет карты из внешнего источника
        /// </summary>
        CASHDEPOSIT = 17,

        /// <summary>
        /// Временное приостановление заказа (сохранение корзины)
        /// </summary>
        SUSPEND = 18,

        /// <summary>
        /// Отмена транзакции покупки после того как кастомер отказался делать покупку
        /// </summary>
        CANCEL = 19,

        /// <summary>
        /// (PAIDOUT_CARD) транзакция перевода денег с Paycard на Checking или Credit (без комиссии) - списаление с карты для погашения 
        ///  отрицательного баланса из другой карты. Например возврат и продажа происходили на разных картах
        /// </summary>
        PAY_ACCOUNT = 20,
        /// <summary>
        /// Комиссионная транзакция
        /// </summary>
        INITIAL_SALE = 21,
        /// <summary>
        /// Противоположность PAIDOUT
        /// </summary>
        PAIDIN = 22,

        WASTE = 23,

        /// <summary>
        /// PAR sale header: its number gets a zero inserted after the first two digits.
        /// </summary>
        SALE_HEADER = 24,
        /// <summary>
        /// Verifone report group (VerifoneEventGroup wraps its raw data in a Report element).
        /// </summary>
        REPORT = 25
    }
}
