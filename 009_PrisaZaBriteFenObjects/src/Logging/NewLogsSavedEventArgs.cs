using System;
using System.Collections.Generic;

namespace PrisaZa.BriteFen.Objects.Logging
{
    /// <summary>
    /// Raised by <see cref="ServiceLogsManager"/> with the complete lines saved since the last
    /// event, oldest first.
    /// </summary>
    public class NewLogsSavedEventArgs : EventArgs
    {
        public NewLogsSavedEventArgs(List<string> newLogs)
        {
            NewLogs = newLogs;
        }

        public List<string> NewLogs { get; }
    }
}
