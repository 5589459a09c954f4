using System;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// Raised when the object repository has been loaded.
    /// </summary>
    public class ParserRepositoryEventArgs : EventArgs
    {
        public ParserRepositoryEventArgs(Repository repository)
        {
            Repository = repository;
        }

        public Repository Repository { get; }
    }
}
