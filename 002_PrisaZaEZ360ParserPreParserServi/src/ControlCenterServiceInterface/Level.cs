/*
 * Severity levels, numbered from TRACE at 0 up to FATAL at 4.
 */
namespace PrisaZa.EZ360Parser.PreParserService.ControlCenterServiceInterface
{
    public enum Level
    {
        TRACE = 0,
        INFORMATION = 1,
        WARNING = 2,
        ERROR = 3,
        FATAL = 4,
    }
}
