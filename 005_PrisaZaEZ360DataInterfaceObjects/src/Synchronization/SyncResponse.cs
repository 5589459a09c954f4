using System;

namespace PrisaZa.EZ360DataInterface.Objects.Synchronization
{
    /// <summary>The <c>SyncResponse</c> object defines outbound synchronization response.</summary>
    public class SyncResponse
    {
        /// <summary>Constructs base class for <c>SyncResponse</c> object that defines outbound synchronization response.</summary>
        public SyncResponse()
        {
            // A new response reads as successful with the message "OK". Code that fails must set
            // Success, Message and Exception itself.
            this.Success = true;
            this.Message = "OK";
        }

        /// <summary>Gets or sets the message.</summary>
        /// <value>The message.</value>
        public String Message { get; set; }
        /// <summary>Gets or sets the exception.</summary>
        /// <value>The exception.</value>
        public String Exception { get; set; }
        /// <summary>Gets or sets a value indicating whether sync operation was success or not.</summary>
        /// <value><c>true</c> if it executed successfully; otherwise, <c>false</c>.</value>
        public bool Success { get; set; }

        /// <summary>Name of tables for license plates sync block.</summary>
        public string[] LicensePlateSyncResult { get; set; }
        /// <summary>Name of tables for reports sync block.</summary>
        public string[] ReportSyncResult { get; set; }
        /// <summary>Name of tables for communication block.</summary>
        public string[] CommunicationSyncResult { get; set; }
    }
}
