using System;
using PrisaZa.BriteFen.Objects.Configurations;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    /// <summary>
    /// Raised when the configuration has been loaded.
    /// </summary>
    public class ParserConfigEventArgs : EventArgs
    {
        public ParserConfigEventArgs(PreParserConfiguration config)
        {
            Config = config;
        }

        public PreParserConfiguration Config { get; }
    }
}
