/*
 * Ties a MessageLogReport to the location and controller identifiers it belongs to.
 */
namespace PrisaZa.EZ360DataInterface.Objects.MessageLog
{
    public class LocationMessageLogReport
    {
        public long LocationID { get; set; }

        public long ControllerID { get; set; }

        public MessageLogReport Report { get; set; }
    }
}
