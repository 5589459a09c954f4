/*
 * Groups incoming Radiant events into packets, one per transaction, and holds them until they are
 * sent and deleted. Collect looks for the open packet for an event. It matches by Key, or by
 * register when the event has Number 0. When nothing matches, it starts a new packet through
 * AddRadiantEventPacket, which copies in the events of an earlier stored packet with the same
 * Number. Store-transaction packets also go into a second origin list, so later packets can carry
 * their events as origin raw data. A caller polls GetReadyRadiantEventPackets and
 * RemoveRadiantEventPackets. Every add to or removal from either list runs under one lock, which
 * is static and so shared by all collector instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Collectors.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Enums;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Extensions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Utilities.Factories;
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Collectors
{
    internal class RadiantEventCollector : IRadiantEventCollector
    {
        #region Private Fields

        /// <summary>
        /// Holds store-transaction packets by reference. Their events are attached as origin data
        /// to later packets that have the same Number, and one packet object may sit in both lists.
        /// </summary>
        private readonly IList<RadiantEventPacket> _originRadiantEventPackets;
        private readonly IList<RadiantEventPacket> _radiantEventPackets;
        private readonly Location _location;
        private static readonly object SyncObject = new object();

        #endregion

        #region Constructors

        public RadiantEventCollector(Location location)
        {
            _location = location;
            _radiantEventPackets = new List<RadiantEventPacket>();
            _originRadiantEventPackets = new List<RadiantEventPacket>();
        }

        #endregion

        #region Properties

        public int RadiantEventPacketsCount => _radiantEventPackets.Count;

        public int OriginRadiantEventPacketsCount => _originRadiantEventPackets.Count;

        #endregion

        #region Public Methods

        public RadiantEventPacket Collect(RadiantEvent radiantEvent)
        {
            // Null means a new packet is needed. That is always the case for StartTran and
            // RecallTran events, and otherwise happens when no earlier packet matches.
            var radiantEventPacket = GetRadiantEventPacket(radiantEvent);
            if (radiantEventPacket == null)
            {
                radiantEventPacket = new RadiantEventPacket
                {
                    Location = _location,
                    Key = radiantEvent.Key,
                    Register = radiantEvent.Register,
                    Number = radiantEvent.Number
                };

                // Opening a new packet on a register flags every still-unsent packet on that
                // register for sending, so the earlier open packets there go out once a new one
                // starts.
                _radiantEventPackets.Where(x => x.ToSend == false && x.Register == radiantEvent.Register)
                                    .ForEach(x => x.ToSend = true);

                AddRadiantEventPacket(radiantEventPacket);
            }
            else
            {
                // Set Key of Radiant Event if its number is equal to 0
                if (radiantEvent.Number == 0)
                {
                    // An event without its own number takes the Key and Number of the packet it
                    // joins, so it carries that transaction's identity from here on.
                    radiantEvent.Key = radiantEventPacket.Key;
                    radiantEvent.Number = radiantEventPacket.Number;
                }
            }

            radiantEventPacket.RadiantEvents.Add(radiantEvent);
            // ModifiedOn holds the local time of the latest event added. The ToSend flag that
            // follows is overwritten on every event, so a non-end event arriving after an
            // end-of-data event clears the flag again.
            radiantEventPacket.ModifiedOn = DateTime.Now;

            // Set RadiantEventPacket to sent
            radiantEventPacket.ToSend = radiantEvent.IsEndOfData();

            // Add Radiant Event to Batch for Origin RawData PosLogs XML file format
            if (radiantEvent.EventType == EventType.StoreTran && _originRadiantEventPackets.All(rep => rep.Key != radiantEventPacket.Key))
            {
                // Only the first StoreTran event for a given Key puts its packet into the origin
                // list, because the All check skips Keys already present.
                lock (SyncObject)
                {
                    _originRadiantEventPackets.Add(radiantEventPacket);
                }
            }

            return radiantEventPacket;
        }

        public void AddRadiantEventPacket(RadiantEventPacket radiantEventPacket)
        {
            // The add and the origin lookup run under the same lock, so the origin list cannot
            // gain or lose packets between them.
            lock (SyncObject)
            {
                _radiantEventPackets.Add(radiantEventPacket);

                // LastOrDefault takes the most recently stored origin packet with this Number. For
                // example, a new packet numbered 57 receives every event of the latest origin
                // packet numbered 57, and with no match its origin list stays empty. Collect calls
                // this before adding the new packet to the origin list, so there the packet never
                // matches itself.
                var originRadiantEventPacket = _originRadiantEventPackets.LastOrDefault(rep => rep.Number == radiantEventPacket.Number);
                if (originRadiantEventPacket == null)
                {
                    return;
                }

                originRadiantEventPacket.RadiantEvents.ForEach(re => radiantEventPacket.OriginRadiantEvents.Add(re));
            }
        }

        public void RemoveRadiantEventPackets()
        {
            // ToList snapshots each list before filtering, so removing items does not disturb the
            // enumeration, and both lists are scanned before either is changed.
            var radiantEventPacketsToRemove = _radiantEventPackets.ToList()
                                                                  .Where(radiantEventPacket => radiantEventPacket.IsReadyToBeDeleted())
                                                                  .ToList();

            var originRadiantEventPacketsToRemove = _originRadiantEventPackets.ToList()
                                                                              .Where(radiantEventPacket => radiantEventPacket.IsReadyToBeDeleted())
                                                                              .ToList();

            foreach (var radiantEventPacket in radiantEventPacketsToRemove)
            {
                lock (SyncObject)
                {
                    _radiantEventPackets.Remove(radiantEventPacket);
                }
            }

            foreach (var originRadiantEventPacket in originRadiantEventPacketsToRemove)
            {
                lock (SyncObject)
                {
                    _originRadiantEventPackets.Remove(originRadiantEventPacket);
                }
            }
        }

        public IList<RadiantEventPacket> GetReadyRadiantEventPackets(int textOverlayDisplayTimeSpan)
        {
            // Returns a new list, so callers can send packets and later remove them without
            // enumerating this collection.
            return _radiantEventPackets.ToList()
                                       .Where(radiantEventPacket => radiantEventPacket.IsReadyToBeSent(textOverlayDisplayTimeSpan))
                                       .ToList();
        }
        
        #endregion

        #region Private Methods

        private RadiantEventPacket GetRadiantEventPacket(RadiantEvent radiantEvent)
        {
            RadiantEventPacket radiantEventPacket = null;

            // StartTran and RecallTran events never join an existing packet.
            if ((radiantEvent.EventType != EventType.RecallTran) && (radiantEvent.EventType != EventType.StartTran))
            {
                // When several packets match, the most recently added one wins. With Number 0 the
                // match is any packet holding an event from the same register; otherwise the Key
                // must match exactly.
                radiantEventPacket = radiantEvent.Number == 0 ?
                                         _radiantEventPackets.LastOrDefault(x => x.RadiantEvents.Any(re => re.Register == radiantEvent.Register)) :
                                         _radiantEventPackets.LastOrDefault(x => x.Key == radiantEvent.Key);
            }

            return radiantEventPacket;
        }

        #endregion
    }
}
