/*
 * Holds one Speedline check: its ID, its open or closed and sent state, timestamps, checksum,
 * where it was rung up, and the list of parsed actions that make it up. The list of actions is
 * turned into a single XML transaction document.
 */
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.Models;

public class Check
{
    private readonly ILogging logger = MainLogger.GetLogger;

    public long CheckID { get; set; }

    public bool IsCheckClosed { get; set; }

    public bool IsProcessed { get; set; }

    public DateTime LastModification { get; set; }

    public DateTime TransactionDate { get; set; }

    public List<SpyMessage> Actions { get; set; }

    /// <summary>
    /// Builds a Transaction root element and adds each action's XML in list order, then returns it
    /// as a string. Actions must be non-null.
    /// </summary>
    public string GenerateOutputRawData()
    {
        var rawData = new XElement("Transaction");
        Actions.ForEach(e => rawData.Add(e.AsXml()));

        return rawData.ToString();
    }

    public ulong Checksum { get; set; }

    public DateTime UtcTime { get; set; }

    public long Utc { get; set; }

    public DateTime LocalTime { get; set; }

    public PrisaZa.BriteFen.Objects.Locations.Location Location { get; set; }

    public PrisaZa.BriteFen.Objects.Locations.Controller Controller { get; set; }

    public PrisaZa.BriteFen.Objects.Locations.Register Register { get; set; }
}
