using System;

namespace PrisaZa.EZ360DataInterface.Objects
{
    /// <summary>
    /// The types of http request of the iTrakit API CSM.
    /// </summary>
    [Flags]
    public enum XRequestType
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        UNKNOWN = 0,
        /// <summary>
        /// Type actions.
        /// </summary>
        ACTIONS = 1,
        /// <summary>
        /// Cash operations type.
        /// </summary>
        CASH_OPERATIONS = 2,
        /// <summary>
        /// Type transactions.
        /// </summary>
        TRANSACTIONS = 4,
        /// <summary>
        /// Type time clocks.
        /// </summary>
        TIME_CLOCKS = 8,
        /// <summary>
        /// Reports type
        /// </summary>
        REPORTS = 22,
        /// <summary>
        /// Data type.
        /// </summary>
        DATA = 50,
        /// <summary>
        /// Locations type.
        /// </summary>
        LOCATIONS = 100,
        /// <summary>
        /// Software type.
        /// </summary>
        SOFTWARE = 101,
        /// <summary>
        /// Thumbnails type.
        /// </summary>
        THUMBNAILS = 296,
        /// <summary>
        /// Type cameras.
        /// </summary>
        CAMERAS = 298,
        /// <summary>
        /// Type registers.
        /// </summary>
        REGISTERS = 299,
        /// <summary>
        /// Type video archive.
        /// </summary>
        VIDEOARCHIVE = 303,
        /// <summary>
        /// Type license plate.
        /// </summary>
        LICENSEPLATES = 598,
        /// <summary>
        /// Notifications type.
        /// </summary>
        NOTIFICATIONS = 1298,
        /// <summary>
        /// Motion alert type
        /// </summary>
        MOTIONALERTS = 8264,
        /// <summary>
        /// All types.
        /// </summary>
        ALL = 127
    }
}
