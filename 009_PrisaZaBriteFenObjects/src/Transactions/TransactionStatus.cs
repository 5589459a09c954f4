namespace PrisaZa.BriteFen.Objects.Transactions
{
    /// <summary>
    /// Implicit values: NEW=1, INPROGRESS=2, DTSTORE=3, PAID=4, SERVED=5. Do not insert members in
    /// the middle.
    /// </summary>
    public enum TransactionStatus
    {
        /// <summary>
        /// Транзакция имеет неизвестный статус
        /// </summary>
        UNKNOWN = 0,
        /// <summary>
        /// Транзакция только создана, но пока еще не выполняется
        /// <remarks>
        /// Это состояние имеет смысл для симулятора
        /// </remarks>
        /// </summary>
        NEW,
        /// <summary>
        /// Создание транзакции выполняется
        /// </summary>
        INPROGRESS,
        /// <summary>
        /// Транзакция хранится в ПО
        /// </summary>
        DTSTORE,
        /// <summary>
        /// Транзакция оплачена
        /// </summary>
        PAID,
        /// <summary>
        /// Транзакцию выполняет КПУ
        /// </summary>
        SERVED
    }
}
