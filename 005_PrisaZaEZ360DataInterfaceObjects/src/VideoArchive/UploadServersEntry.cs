/*
 * Holds one upload server entry: its ID, name, Adress text, username and password strings, storage
 * hostname, and creation audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class UploadServersEntry
    {
        public long UploadLocationID { get; set; }
        public string Name { get; set; }
        public string Adress { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string StorageHostname { get; set; }
        public DateTime CreatedOn { get; set; }
        public long CreatedBy { get; set; }
    }
}
