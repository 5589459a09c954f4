using PrisaZa.EZ360DataInterface.Objects.MessageLog;

namespace PrisaZa.EZ360DataInterface.Objects.Commands.Monitoring
{
    /// <summary>
    /// Execute the stored procedure uspCCSInstanceCounters_Insert
    /// With the parameter
    /// -- @Counters = object for Counters instceId = id of instace and CCounter = The value to set the counter
    /// </summary>
    public class InsertCCSInstanceCountersCommand
    {
        /// <summary>
        /// Gets or sets the instance identifier and number of counter of the CCS.
        /// </summary>
        /// <value>The object of the database.</value>
        public CCSInstanceCounters Counters { get; set; }
    }
}
