using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace PrisaZa.EZ360DataInterface.Objects.Access
{
    /// <summary>
    /// Service client can authorize them.
    /// </summary>
    public class ServiceClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceClient"/> class.
        /// </summary>
        public ServiceClient()
        {
            // Starts the allowed-route collection empty, so a newly built client has no routes
            // rather than a null collection, and callers can add to AllowedRoutes without a null
            // check. Because the setter is public, a caller or deserializer can still assign null
            // or replace the list afterwards, so code that reads AllowedRoutes from a deserialized
            // object should not assume it is present. Nothing here adds routes by default; a
            // client only gets route permissions once they are added explicitly.
            AllowedRoutes = new List<Route>();
        }
        /// <summary>
        /// Gets or sets the client identifier.
        /// </summary>
        /// <value>The client identifier.</value>
        public long ClientID { get; set; }
        /// <summary>
        /// Gets or sets the API key.
        /// </summary>
        /// <value>The API key.</value>
        [Required]
        public string ApiKey { get; set; }
        /// <summary>
        /// Gets or sets the API secret.
        /// </summary>
        /// <value>The API secret.</value>
        public Guid ApiSecret { get; set; }
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets the allowed routes.
        /// </summary>
        /// <value>The allowed routes.</value>
        public ICollection<Route> AllowedRoutes { get; set; }
        /// <summary>
        /// Gets or sets the last authentication requested.
        /// </summary>
        /// <value>The last authentication requested.</value>
        public DateTime? LastAuthenticationRequested { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [global access].
        /// </summary>
        /// <value><c>true</c> if [global access]; otherwise, <c>false</c>.</value>
        public bool GlobalAccess { get; set; }
        /// <summary>
        /// Gets or sets the login that created the object.
        /// </summary>
        /// <value>The created by.</value>
        public long CreatedBy { get; set; }
        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        /// <value>The created on.</value>
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// Gets or sets the login identifier that modified the object.
        /// </summary>
        /// <value>The modified by.</value>
        public long ModifiedBy { get; set; }
        /// <summary>
        /// Gets or sets the modified on.
        /// </summary>
        /// <value>The modified on.</value>
        public DateTime ModifiedOn { get; set; }
    }
}
