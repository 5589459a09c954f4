using System;

namespace PrisaZa.EZ360DataInterface.Objects.Access
{
    /// <summary>
    /// The route permission for API WEB.
    /// </summary>
    public class Route
    {
        /// <summary>
        /// The route unique identifier.
        /// </summary>
        public long? RouteId { get; set; }
        /// <summary>
        /// The route.
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// The login identifier of the object creation.
        /// </summary>
        public long CreatedBy { get; set; }
        /// <summary>
        /// The date of the object where the objected creation date.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// The login identifier of the object modification.
        /// </summary>
        public long? ModifiedBy { get; set; }
        /// <summary>
        /// The date of the object modified date.
        /// </summary>
        public DateTime ModifiedOn { get; set; }
    }
}
