/*
 * A stored event of some RegisterEventType at a register and location, with its business day key,
 * date and video timestamp.
 */
using PrisaZa.BriteFen.Objects.Locations;
using System;

namespace PrisaZa.BriteFen.Objects.Registers
{
    public class RegisterEvent : DBObject
    {
        public int BusinessDayKey { get; set; }

        public Location Location { get; set; }

        public Register Register { get; set; }

        public RegisterEventType RegisterEventType { get; set; }

        public DateTime Date { get; set; }
        public DateTime VideoDateTime { get; set; }
    }
}
