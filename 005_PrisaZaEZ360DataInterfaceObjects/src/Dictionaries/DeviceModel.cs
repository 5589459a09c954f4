/*
 * Dictionary entry for a device model, with an optional type ID.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Dictionaries
{
    public class DeviceModel : DictionaryEntity
    {
        public long? TypeId { get; set; }
    }
}
