using PrisaZa.BriteFen.Objects.Locations;
using System;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models
{
    /// <summary>
    /// Common members of a single AlohaAction
    /// </summary>
    internal interface IAlohaAction
    {
        /// <summary>
        /// Flag used to test if this particular action has been processed or not
        /// </summary>
        bool IsProcessed { get; set; }

        /// <summary>
        /// Raw data sent from device
        /// </summary>
        XElement RawData { get; set; }

        /// <summary>
        /// Unique ID for this particular raw data import
        /// </summary>
        long RawDataID { get; set; }

        /// <summary>
        /// Location object found within spy file
        /// </summary>
        Location Location { get; set; }

        /// <summary>
        /// Controller found within spy file
        /// </summary>
        Controller Controller { get; set; }

        /// <summary>
        /// Register found within spy file
        /// </summary>
        Register Register { get; set; }

        /// <summary>
        /// Contains the checksum from the restaurant
        /// </summary>
        ulong Checksum { get; set; }

        /// <summary>
        /// UTC time of event
        /// </summary>
        DateTime UtcTime { get; set; }

        /// <summary>
        /// UTC seconds from base (January 1, 1970) until the UtcTime
        /// </summary>
        long Utc { get; set; }

        /// <summary>
        /// Local time reported by restaurant
        /// </summary>
        DateTime LocalTime { get; set; }

        /// <summary>
        /// Method that generates the outputRawData required for any action.  This allows any derived action to have its
        /// unique incarnation of rawData required by the rest of the system
        /// </summary>
        /// <returns>The XElement raw data / pieces string output</returns>
        string GenerateOutputRawData();
    }
}
