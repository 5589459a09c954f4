using PrisaZa.EZ360DataInterface.Objects.MessageLog;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.Monitoring
{
    /// <summary>
    /// Execute the stored procedure uspMessageLog_Merge
    /// With the parameters:
    /// @LocationId = id del goody
    /// @ControllerId = id del eyeware
    /// @Report = Content of table MessageLog
    /// </summary>
    public class AddLocationMessageLogReportCommand
    {
        /// <summary>
        /// Gets or sets de identified of the location.
        /// </summary>
        /// <value>The location unique identifier.</value>
        public long LocationID { get; set; }
        /// <summary>
        /// Gets or sets de identified of the controller.
        /// </summary>
        /// <value>The controller unique identifier.</value>
        public long ControllerID { get; set; }
        /// <summary>
        /// Gets or sets the message log report.
        /// </summary>
        /// <value>The report.</value>
        public MessageLogReport Report { get; set; }
    }
}
