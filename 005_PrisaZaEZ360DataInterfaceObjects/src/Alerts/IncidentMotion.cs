using System;

namespace PrisaZa.EZ360DataInterface.Objects.Alerts
{
    /// <summary>
    /// Alert that represent a Incident motion.
    /// </summary>
    public class IncidentMotion
    {
        /// <summary>
        /// Unique identifier of EZ360 database.
        /// </summary>
        public long IncidentID { get; set; }
        /// <summary>
        /// Gets or sets the local incident identifier.
        /// </summary>
        /// <value>The local incident identifier.</value>
        public virtual long LocalIncidentID { get; set; }
        /// <summary>
        /// Gets or sets the alert definition identifier.
        /// </summary>
        /// <value>The alert definition identifier.</value>
        public virtual long? AlertDefinitionID { get; set; }
        /// <summary>
        /// Alert Definition identifier per EZ360.
        /// </summary>        
        public virtual long? DefinitionID { get; set; }
        /// <summary>
        /// Gets or sets the business day key.
        /// </summary>
        /// <value>The business day key.</value>
        public virtual long? BusinessDayKey { get; set; }
        /// <summary>
        /// Gets or sets the business time key.
        /// </summary>
        /// <value>The business time key.</value>
        public virtual short? BusinessTimeKey { get; set; }
        /// <summary>
        /// Gets or sets the business time ext key.
        /// </summary>
        /// <value>The business time ext key.</value>
        public virtual short? BusinessTimeExtKey { get; set; }
        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>The date.</value>
        public virtual DateTime? Date { get; set; }
        /// <summary>
        /// Gets or sets the location identifier.
        /// </summary>
        /// <value>The location identifier.</value>
        public virtual long? LocationID { get; set; }
        /// <summary>
        /// Gets or sets the controller identifier.
        /// </summary>
        /// <value>The controller identifier.</value>
        public virtual long? ControllerID { get; set; }
        /// <summary>
        /// Gets or sets the camera identifier.
        /// </summary>
        /// <value>The camera identifier.</value>
        public virtual long? CameraID { get; set; }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public virtual string Value { get; set; }
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public virtual char? Status { get; set; }
        /// <summary>
        /// Gets or sets the on created.
        /// </summary>
        /// <value>The date created.</value>
        public virtual DateTime? CreatedOn { get; set; }
        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        /// <value>The created by.</value>
        public virtual long? CreatedBy { get; set; }
    }
}
