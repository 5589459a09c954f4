/*
 * Record linking a transaction and a controller to a video timestamp for one business day.
 * SynchronizedOn is nullable and stays null unless assigned.
 */
namespace PrisaZa.BriteFen.Objects.TOSynchronization
{
    using PrisaZa.BriteFen.Objects.Locations;
    using System;

    public class TOSynchInformation
    {
        #region Implement Properties

        public long TransactionID { get; set; }
        public int BussinesDayKey { get; set; }
        public long ControllerID { get; set; }
        public DateTime VideoDateTime { get; set; }
        public DateTime? SynchronizedOn { get; set; }
        #endregion

        public TOSynchInformation() : base()
        {
        }
    }
}
