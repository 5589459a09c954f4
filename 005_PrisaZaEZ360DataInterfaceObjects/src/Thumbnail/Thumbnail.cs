/*
 * Holds one thumbnail keyed by location, controller and number. The image can be kept as string
 * body or as a path, and a creation date is stored.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Thumbnail
{
    public class Thumbnail
    {
        public Nullable<long> ThumbnailID { get; set; }

        public Nullable<long> LocationID { get; set; }

        public Nullable<long> ControllerID { get; set; }

        public Nullable<long> Number { get; set; }

        public String ImageBody { get; set; }

        public String ImagePath { get; set; }

        public DateTime CreatedOn { get; set; }

    }
}
