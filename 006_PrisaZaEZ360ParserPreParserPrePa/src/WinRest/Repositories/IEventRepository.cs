/*
 * Declares a store of WinRest events that can be looked up by process id and pruned of old
 * messages after a cleanup cooldown.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Models;
using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.WinRest.Repositories
{
    internal interface IEventRepository
    {
        void AddEvent(IWinRestObject winRestEvent);

        List<IWinRestObject> GetEventsByProcess(long process);

        void RemoveOldMessages();

        bool CleanupCooldownExpired { get; }
    }
}
