/*
 * Employee event kinds numbered 0 to 10; UNDEFINED is 0, so an unset field of this type reads as
 * UNDEFINED.
 */
namespace PrisaZa.BriteFen.Objects.EmployeeEvents
{
    public enum EmployeeEventType
    {
        UNDEFINED = 0,
        CLOCKIN = 1,
        CLOCKOUT = 2,
        SIGNIN = 3,
        SIGNOUT = 4,
        LOGIN = 5,
        LOGOUT = 6,
        AUTOCLOCKIN = 7,
        AUTOCLOCKOUT = 8,
        TIMECLOCKUPDATE = 9,
        TIMECLOCKDELETE = 10
    }
}
