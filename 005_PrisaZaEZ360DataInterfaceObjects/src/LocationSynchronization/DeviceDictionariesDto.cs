/*
 * Bundles the device-related dictionaries so they can be sent in one response. Device types and
 * register revenues use the plain base entry type.
 */
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.LocationSynchronization
{
    public class DeviceDictionariesDto
    {
        public List<DictionaryEntity> DeviceTypes { get; set; }
        public List<Dictionaries.DeviceModel> DeviceModels { get; set; }
        public List<Dictionaries.CameraModel> CameraModels { get; set; }
        public List<Dictionaries.RegisterModel> RegisterModels { get; set; }
        public List<DictionaryEntity> RegisterRevenues { get; set; }
    }
}
