/*
 * Model of a discovered or configured device. It nests free-form key-path properties, channels,
 * and subdevices with their own properties. Child records point back to their parent through
 * DeviceId or SubdeviceId. The arrays are not initialized, so they stay null unless they are set.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public class Device
    {
        public long? DeviceId { get; set; }
        public long? ControllerId { get; set; }
        public string Name { get; set; }
        public string UUID { get; set; }
        public string Manufacturer { get; set; }
        public string DeviceUri { get; set; }
        public bool? Discovered { get; set; }
        public string FirmwareVersion { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int ChannelsCount { get; set; }
        public string Status { get; set; }
        public string SerialNumber { get; set; }
        public string Hardware { get; set; }
        public bool? Enabled { get; set; }
        public long? ModelId { get; set; }
        /// <summary>
        /// Settings are stored as KeyPath and Value string pairs rather than as typed members.
        /// </summary>
        public DeviceProperty[] Properties { get; set; }
        public DeviceChannel[] DeviceChannels { get; set; }
        public Subdevice[] Subdevices { get; set; }
        public DateTime? LastActiveOn { get; set; }
        public string Scopes { get; set; }
        public string Configuration { get; set; }
        public long? DiscoveryServiceId { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }

    public class DeviceProperty
    {
        public long? DevicePropertyId { get; set; }
        public long DeviceId { get; set; }
        public string KeyPath { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Named part of a device, which carries its own key-path properties.
    /// </summary>
    public class Subdevice
    {
        public long? SubdeviceId { get; set; }
        public long DeviceId { get; set; }
        public string Name { get; set; }
        public SubdeviceProperty[] Properties { get; set; }
    }

    public class SubdeviceProperty
    {
        public long? SubdevicePropertiesId { get; set; }
        public long SubdeviceId { get; set; }
        public long PropertyId { get; set; }
        public string KeyPath { get; set; }
        public string Value { get; set; }
    }
}
