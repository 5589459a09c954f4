/*
 * Declares one object that holds the four Aloha sub-repositories (cash drop, check, no sale, time
 * clock) and lists of time event ids and messages. It is filled from a ParserEventModule and
 * cleared after initialisation.
 */
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories
{
    interface IAlohaRepository
    {
        CashDropRepository CashDropRepository { get; set; }
        CheckRepository CheckRepository { get; set; }
        NoSaleRepository NoSaleRepository { get; set; }
        TimeClockRepository TimeClockRepository { get; set; }

        List<long> CurrentTimeEventIds { get; set; }
        List<Message> EmployeeEventMessages { get; set; }
        List<Message> GndMessages { get; set; }
        List<Message> HistoricalMessages { get; set; }

        void LoadRepository(ParserEventModule eventModule);
        void ClearRepositoryAfterInit();
    }
}
