namespace PrisaZa.BriteFen.Objects.Registers
{
    /// <summary>
    /// Values are fixed explicitly because they map to event codes.
    /// </summary>
    public enum RegisterEventType
    {
        /// <summary>
        /// Неизвестное событие
        /// </summary>
        UNKNOWN = 0,

        /// <summary>
        /// Открытие ящика
        /// </summary>
        CASH_DRAWER_OPEN = 1,

        /// <summary>
        /// Закрытие ящика
        /// </summary>
        CASH_DRAWER_CLOSE = 2
    }
}
