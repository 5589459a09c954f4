/*
 * Enumerates message body kinds, with zero reserved for an unknown body.
 */
namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    internal enum MessageBodyType
    {
        UNKNOWN = 0,
        DATA = 1,
        XML = 2,
        JSON = 3
    }
}
