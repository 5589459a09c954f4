using System;

namespace PrisaZa.EZ360DataInterface.Objects.Access
{
    /// <summary>
    /// The object type access permission.
    /// </summary>
    public class ObjectTypePermission
    {
        /// <summary>
        /// The type of the object in iTrakit in the WEB UI in the web browser..
        /// </summary>
        public string ObjectType { get; set; }
        /// <summary>
        /// The name of the object type.
        /// </summary>
        public string ObjectName { get; set; }
        /// <summary>
        /// Specifies if a user can insert objects of type  ObjectType in iTrakit..
        /// </summary>
        public bool Create { get; set; }
        /// <summary>
        /// Specifies if a user can view objects of type ObjectType in iTrakit..
        /// </summary>
        public bool Read { get; set; }
        /// <summary>
        /// Specifies if a user has the ability to modify objects..
        /// </summary>
        public bool Update { get; set; }
        /// <summary>
        /// Specifies if a user can delete objects in iTrakit..
        /// </summary>
        public bool Delete { get; set; }
        /// <summary>
        /// Date that modified the object type permission in the EZ360 database.
        /// </summary>
        public DateTime ModifiedOn { get; set; }
    }
}
