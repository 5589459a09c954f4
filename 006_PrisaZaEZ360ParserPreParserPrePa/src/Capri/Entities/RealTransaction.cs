/*
 * Groups the events that belong to one sale, cash operation or standalone record into a
 * transaction. The constructor takes its identity, register and start date from a first event.
 * AddEvent appends later events and refreshes the number, register and GUID, and Matches decides
 * whether an incoming event belongs here. Status moves through the enum values as recognizers
 * store, send and flag the transaction, and AddEvent itself moves a sent one back to RECALLED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities
{
    public class RealTransaction
    {
        public long Id { get; }
        public int Number { get; private set;  } // Transaction's own ID
        public int SaleNumber { get; set; }
        public string Guid { get; private set; } // Unique ID
        public int OriginalRegisterID { get; }
        public int RegisterID { get; private set; }
        public List<RealEvent> Events { get; }
        public DateTimeOffset StartDate { get; }
        public Message StartingMessage { get; }
        public int AgeFactor { get; }
        public RealTransactionStatus Status { get; set; }

        /// <summary>
        /// Same yyyymmdd key as RealEvent.BusinessDayKey, taken from the first event's date, so a
        /// transaction stays on the day it started.
        /// </summary>
        public int BusinessDayKey
        {
            get { return StartDate.LocalDateTime.Day + StartDate.LocalDateTime.Month * 100 + StartDate.LocalDateTime.Year * 10000; }
        }

        public RealTransaction(RealEvent realEvent)
        {
            Events = new List<RealEvent>();
            this.Id = realEvent.Message.ID;
            this.Number = realEvent.TransactionID;
            this.SaleNumber = 0;
            this.Guid = realEvent.TransactionGUID;
            this.RegisterID = realEvent.RegisterID;
            this.OriginalRegisterID = realEvent.RegisterID;
            this.StartDate = realEvent.Date;
            this.StartingMessage = realEvent.Message;
            this.AgeFactor = 0;
            Status = RealTransactionStatus.NEW;
        }

        /// <summary>
        /// The register follows the latest event, and a zero TransactionID keeps the current
        /// number. The GUID is filled only once. An event arriving after sending reopens the
        /// transaction as RECALLED, so end-of-day and day-change handling pick it up again.
        /// </summary>
        public void AddEvent(RealEvent realEvent)
        {
            Events.Add(realEvent);
            RegisterID = realEvent.RegisterID;
            if (realEvent.TransactionID != 0)
            {
                Number = realEvent.TransactionID;
            }
            if (string.IsNullOrEmpty(Guid) && !string.IsNullOrEmpty(realEvent.TransactionGUID))
            {
                Guid = realEvent.TransactionGUID;
            }
            if (Status == RealTransactionStatus.SENT || Status == RealTransactionStatus.FORCE_SENT)
            {
                Status = RealTransactionStatus.RECALLED;
            }
        }

        /// <summary>
        /// One message ID per event, in the order the events were added.
        /// </summary>
        public long[] GetMessagesIDs()
        {
            return Events.Select(k => k.Message.ID).ToArray();
        }

        public bool Matches(RealEvent realEvent)
        {
            // When both GUIDs are present only they decide; equal numbers no longer count. An
            // empty GUID counts as absent, so the number/register/date check is used instead.
            if (!string.IsNullOrEmpty(realEvent.TransactionGUID) && !string.IsNullOrEmpty(Guid))
            {
                if (realEvent.TransactionGUID.Equals(Guid))
                {
                    return true;
                }
            }
            else if (realEvent.TransactionID == Number && realEvent.RegisterID == RegisterID)
            {
                // Compares the calendar fields of each DateTimeOffset in its own offset, not the
                // local time used by BusinessDayKey.
                if (realEvent.Date.Day == StartDate.Day)
                {
                    if (realEvent.Date.Month == StartDate.Month)
                    {
                        if (realEvent.Date.Year == StartDate.Year)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public enum RealTransactionStatus
        {
            NEW, STORED, TO_SEND, SENT, RECALLED, FORCE_SENT, TO_REMOVE
        }
    }
}
