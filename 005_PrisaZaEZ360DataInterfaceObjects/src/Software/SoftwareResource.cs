/*
 * Describes one file by name, hash text, an expected size held as an int, and an array of URLs.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Software
{
    public class SoftwareResource
    {
        public long ResourceID { get; set; }
        public string FileName { get; set; }
        public string SecurityHash { get; set; }
        public int ExpectedSize { get; set; }
        public string[] FileUrls { get; set; }
    }
}
