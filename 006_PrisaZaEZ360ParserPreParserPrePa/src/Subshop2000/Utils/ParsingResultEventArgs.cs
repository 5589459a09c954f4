using System;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils
{
    /// <summary>
    /// One result of a sub-parser: the object, the XML that is sent with it and the ids of the
    /// raw messages it was built from.
    /// </summary>
    internal class ParsingResultEventArgs<T> : EventArgs
    {
        public ParsingResultEventArgs(T result, XElement posoutput, long[] ids)
        {
            Result = result;
            Posoutput = posoutput;
            Ids = ids;
        }

        public T Result { get; }

        public XElement Posoutput { get; }

        public long[] Ids { get; }
    }
}
