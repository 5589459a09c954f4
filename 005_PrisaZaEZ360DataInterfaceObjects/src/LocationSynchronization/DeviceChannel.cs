/*
 * Channel hierarchy below a device. A channel holds properties and streams, and each stream holds
 * its own properties and a list of stream types. Each level refers to its parent through DeviceId,
 * DeviceChannelId or ChannelStreamId. The array members are not initialized, so they are null
 * until they are assigned.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public class DeviceChannel
    {
        public long? DeviceChannelId { get; set; }
        public long? DeviceId { get; set; }
        public int Number { get; set; }
        public DeviceChannelProperty[] Properties { get; set; }
        public DeviceChannelStream[] Streams { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }

    /// <summary>
    /// Key-path and value setting attached to one channel.
    /// </summary>
    public class DeviceChannelProperty
    {
        public long? PropertyId { get; set; }
        public long? DeviceChannelId { get; set; }
        public string KeyPath { get; set; }
        public string Value { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long ModifiedBy { get; set; }
    }
    /// <summary>
    /// Named stream on a channel. It has a single nullable TypeId and also a list of stream-type
    /// links.
    /// </summary>
    public class DeviceChannelStream
    {

        public long? ChannelStreamId { get; set; }
        public long? DeviceChannelId { get; set; }
        public string Name { get; set; }
        public long? TypeId { get; set; }
        public DeviceChannelStreamProperty[] Properties { get; set; }
        public DeviceChannelStreamType[] ChannelStreamTypes { get; set; }
        public DateTime? CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }

    }

    /// <summary>
    /// Key-path and value setting attached to one stream.
    /// </summary>
    public class DeviceChannelStreamProperty
    {

        public long? PropertyId { get; set; }
        public long? ChannelStreamId { get; set; }
        public string KeyPath { get; set; }
        public string Value { get; set; }
        public DateTime? CreatedOn { get; set; }
        public long CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }
    }

    /// <summary>
    /// Links a stream to a stream type by ID and carries that type's name.
    /// </summary>
    public class DeviceChannelStreamType
    {

        public long? ChannelStreamTypeId { get; set; }
        public long ChannelStreamId { get; set; }
        public long StreamTypeId { get; set; }
        public string StreamTypeName { get; set; }
    }
}
