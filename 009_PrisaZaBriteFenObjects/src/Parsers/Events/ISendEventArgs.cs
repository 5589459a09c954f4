/*
 * Read-only event data carrying a raw data string and an XMessage.
 */
using PrisaZa.EZ360DataInterface.Objects;

namespace PrisaZa.BriteFen.Objects.Parsers.Events
{
    public interface ISendEventArgs
    {
        string RawData { get; }
        XMessage Message { get; }
    }
}
