/*
 * Report kinds, where 0 is UNDEFINED, the value that a default RadiantReportType takes.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Radiant.Helpers
{
    public enum RadiantReportType
    {
        UNDEFINED = 0,
        SUMMARY = 1,
    }
}
