/*
 * Image carried as a base64 string and referenced by a content id.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Notification
{
    public class EmbeddedImage
    {
        public string ContentId { get; set; }
        public string Base64Source { get; set; }
    }
}
