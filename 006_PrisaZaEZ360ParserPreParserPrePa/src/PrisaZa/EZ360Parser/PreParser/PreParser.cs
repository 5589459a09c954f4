namespace PrisaZa.EZ360Parser.PreParser
{
    using System.Collections.Generic;
    using System.Linq;
    using global::PrisaZa.BriteFen.Objects;
    using global::PrisaZa.BriteFen.Objects.Locations;
    using global::PrisaZa.BriteFen.Objects.Messages;
    using global::PrisaZa.BriteFen.Objects.Parsers;

    /// <summary>
    /// Base of every pre-parser that ParserControllerModule creates. Results leave through
    /// ParserEventModule; the base only holds the repository, the controller's location and the
    /// process id.
    /// </summary>
    public abstract class PreParser : IPreParser
    {
        protected PreParser(Repository repository, long processId)
        {
            Repository = repository;
            ProcessID = processId;
            // The controller serves one location: the first one of the repository, as for PAR in
            // ParserControllerModule.CreatePreParser.
            Location = repository?.Locations.FirstOrDefault().Value;
        }

        public Repository Repository { get; }

        public Location Location { get; }

        public long ProcessID { get; }

        public abstract ParserType ParserType { get; }

        protected abstract MessageType SupportedMessageTypes { get; }

        public bool IsSupported(MessageType mt)
        {
            return (SupportedMessageTypes & mt) == mt;
        }

        public virtual void BeforeParse(IEnumerable<Message> messages)
        {
        }

        public abstract void Parse(IEnumerable<Message> messages);

        public virtual void AfterParse(IEnumerable<Message> messages)
        {
        }
    }
}
