/*
 * Dictionary entry for a camera model, with an optional device-type link.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Dictionaries
{
    public class CameraModel : DictionaryEntity
    {
        public long? DeviceTypeID { get; set; }
    }
}
