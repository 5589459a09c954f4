namespace PrisaZa.EZ360ControlCenterService.DataModel.Database
{
    using System;

    /// <summary>
    /// Represents class for clients information
    /// </summary>
    public class VideoClientsConnected
    {
        #region PROPERTIES

        /// <summary>
        /// Gets or sets the connected identifier.
        /// </summary>
        /// <value>
        /// The connected identifier.
        /// </value>
        public long ConnectedID { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>
        /// The user identifier.
        /// </value>
        public long UserID { get; set; }

        /// <summary>
        /// Gets or sets the connection unique identifier.
        /// </summary>
        /// <value>
        /// The connection unique identifier.
        /// </value>
        public Guid? ConnectionGUID { get; set; }

        /// <summary>
        /// Gets or sets the name of the browser.
        /// </summary>
        /// <value>
        /// The name of the browser.
        /// </value>
        public string BrowserName { get; set; }

        /// <summary>
        /// Gets or sets the browser version.
        /// </summary>
        /// <value>
        /// The browser version.
        /// </value>
        public string BrowserVersion { get; set; }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoClientsConnected"/> is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        public bool Active { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        /// <value>
        /// The created on.
        /// </value>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        /// <value>
        /// The created by.
        /// </value>
        public long CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the modified on.
        /// </summary>
        /// <value>
        /// The modified on.
        /// </value>
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// Gets or sets the modified by.
        /// </summary>
        /// <value>
        /// The modified by.
        /// </value>
        public long ModifiedBy { get; set; }

        #endregion
    }
}
