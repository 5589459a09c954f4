/*
 * Camera entity in which Number starts at -1 until it is assigned, and two flags mark high- and
 * low-quality video.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class Camera : DBObject
    {
        public const string DEFAULT_NAME = "DEFAULT CAMERA";
        public Int16 Number { get; set; } = -1;
        public bool VideoHQ { get; set; }
        public bool VideoLQ { get; set; }
    }
}
