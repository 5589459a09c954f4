/*
 * Camera that records which device channel and device UUID it comes from, plus an order number.
 */
using PrisaZa.EZ360DataInterface.Objects.Registration;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public class DeviceCamera : Camera
    {
        public int? DeviceChannelNumber { get; set; }
        public string DeviceUUID { get; set; }
        public long? OrderNumber { get; set; }
    }
}
