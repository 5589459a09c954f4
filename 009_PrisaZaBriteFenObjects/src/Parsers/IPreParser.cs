using System.Collections.Generic;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.BriteFen.Objects.Parsers
{
    /// <summary>
    /// Runs in the same BeforeParse, Parse, AfterParse order as IParser. Parse returns nothing, so
    /// results must go through the messages or side effects.
    /// </summary>
    public interface IPreParser
    {
        /// <summary>
        /// Тип парсера
        /// </summary>
        ParserType ParserType { get; }

        /// <summary>
        /// Поддерживает ли парсер данный тип сообщения
        /// </summary>
        /// <param name="mt">Тип сообщения</param>
        /// <returns><c>true</c> - поддерживает</returns>
        bool IsSupported(MessageType mt);

        /// <summary>
        /// Действия перед началом разбора сообщения. Например здесь можно формировать списки остальных
        /// транзакций для формирования заголовков чеков
        /// </summary>
        /// <param name="messages">Обрабатываемые сообщения</param>
        void BeforeParse(IEnumerable<Message> messages);

        /// <summary>
        /// Разбор сообщений
        /// </summary>
        /// <param name="messages">Обрабатываемые сообщения</param>
        void Parse(IEnumerable<Message> messages);

        /// <summary>
        /// Выполняется после завершения декодирования и сохранения
        /// </summary>
        /// <param name="messages">Обрабатываемые сообщения</param>
        void AfterParse(IEnumerable<Message> messages);

    }
}
