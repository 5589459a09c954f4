/*
 * Time-clock punch kinds; UNDEFINED is 0 and the rest run 1 to 4.
 */
namespace PrisaZa.BriteFen.Objects.TimeClocks
{
    public enum TimeClockType
    {
        UNDEFINED = 0,
        CLOCK_IN,
        CLOCK_OUT,
        BREAK_OUT,
        BREAK_IN
    }
}
