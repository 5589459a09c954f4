namespace PrisaZa.EZ360DataInterface.Objects.Commands.TextOverlaySynchronization
{
    /// <summary>
    /// Execute the stored procedure uspSynchronizationLog_Get.
    /// With the parameter @ControllerId = the value of ControllerID
    /// </summary>
    public class GetSynchronizationTransactionsCommand
    {
        /// <summary>
        /// Represent the id of controller
        /// </summary>
        public long ControllerId { get; set; }
    }
}
