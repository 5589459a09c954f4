using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.BriteFen.Objects.Parsers.Results;
using System;
using System.Collections.Generic;

namespace PrisaZa.BriteFen.Objects.Parsers
{
    /// <summary>
    /// Интерфейс всех парсеров
    /// </summary>
    public interface IParser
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
        /// <returns>Разобранные данные</returns> 
        ParserResult Parse(IEnumerable<Message> messages);

        /// <summary>
        /// Выполняется после завершения декодирования и сохранения
        /// </summary>
        /// <param name="messages"></param>
        /// <param name="transactions"></param>
        void AfterParse(IEnumerable<Message> messages, IEnumerable<Transactions.Transaction> transactions);

        /// <summary>
        /// Overloads send an overlay for sales transactions or for cash operations.
        /// </summary>
        void SendTextOverlay(IEnumerable<Transactions.Transaction> transactions);
        void SendTextOverlay(IEnumerable<CashOperations.CashOperation> cashOperations);

        /// <summary>
        /// These events let the parser ask the host for data it does not hold itself, such as the
        /// original transaction, payment data or a repository reload. Each one is raised and
        /// handled synchronously.
        /// </summary>
        event System.EventHandler<ParserTransactionEventArgs> ReceiveTransaction;
        event System.EventHandler<ParserTransactionDataNeededEventArgs> TransactionDataNeeded;
        event System.EventHandler<ParserTransactionPaymentsDataNeededEventArgs> TransactionPaymentsDataNeeded;
        event System.EventHandler<ParserOriginalTransactionNeededEventArgs> OriginalTransactionInfoNeeded;
        event System.EventHandler<ReloadObjectRepositoryEventArgs> ReloadObjectRepositoryNeeded;
        event System.EventHandler<LoadServicesVersionCollectionEventArgs> LoadServicesVersionCollection;
        event System.EventHandler<SendCCSActionEventArgs> SendCCSAction;
    }
}
