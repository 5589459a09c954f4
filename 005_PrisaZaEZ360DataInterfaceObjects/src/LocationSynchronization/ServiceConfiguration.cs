/*
 * Configuration tree for a service. A service holds top-level sections and flat properties. Each
 * section holds key-path values and child sections, so sections can nest to any depth, and
 * ParentId and ParentSectionName name the parent. Every constructor here initializes its lists, so
 * a new object never has null collections. Status keys group per-location, per-controller values
 * for a service.
 */
using PrisaZa.EZ360DataInterface.Objects.LocationSynchronization;
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public class ServiceConfiguration
    {
        /// <summary>
        /// Initializing both lists lets callers add sections or properties right away.
        /// </summary>
        public ServiceConfiguration()
        {
            ConfigSections = new List<ServiceConfigSection>();
            Properties = new List<ServiceProperty>();
        }
        public long? ServiceId { get; set; }
        public string ServiceName { get; set; }
        public List<ServiceConfigSection> ConfigSections { get; set; }
        public List<ServiceProperty> Properties { get; set; }
    }

    /// <summary>
    /// A section can be scoped to a controller or location, and can hold raw configuration text as
    /// well as its key-path values.
    /// </summary>
    public class ServiceConfigSection
    {
        public ServiceConfigSection()
        {
            Properties = new List<PathValue>();

            ChildrenSections = new List<ServiceConfigSection>();
        }

        public long? ServiceSectionId { get; set; }
        public long? ServiceId { get; set; }
        public long? ParentId { get; set; }
        public string ParentSectionName { get; set; }
        public long? ControllerId { get; set; }
        public long? LocationId { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }
        public List<PathValue> Properties { get; set; }
        public string Configuration { get; set; }
        public List<ServiceConfigSection> ChildrenSections { get; set; }
    }

    /// <summary>
    /// Key-path and value pair tied to a parent record through ParentId.
    /// </summary>
    public class PathValue
    {
        public long ParentId { get; set; }
        public string KeyPath { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Key-path value that can also be scoped to one location.
    /// </summary>
    public class ServiceProperty : PathValue
    {
        public long? LocationID { get; set; }
    }

    public class ServiceStatusKey
    {
        public long ServiceStatusKeyId { get; set; }
        public long ServiceId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Public field rather than property, initialized in the constructor.
        /// </summary>
        public List<ServiceStatusValue> ServiceStatusValues;

        public ServiceStatusKey()
        {
            ServiceStatusValues = new List<ServiceStatusValue>();
        }
    }

    /// <summary>
    /// Value of one status key for a single location and controller pair.
    /// </summary>
    public class ServiceStatusValue
    {
        public long ServiceStatusKeyId { get; set; }
        public long LocationId { get; set; }
        public long ControllerId { get; set; }
        public string Value { get; set; }
    }
}
