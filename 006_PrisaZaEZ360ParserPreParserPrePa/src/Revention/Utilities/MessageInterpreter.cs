/*
 * Sets each object's MessageType: TIME_CLOCK when any event body contains Clock, otherwise
 * TRANSACTION.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Models;
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Utilities
{
    internal class MessageInterpreter
    {
        public void InterpretMessageTypes(IList<ReventionObject> reventionObjects)
        {
            foreach (var reventionObject in reventionObjects)
            {
                // This test lacks the trailing space the collector checks, so a grouped body such
                // as Clocked also counts as a time clock.
                if (reventionObject.ReventionEvents.Any(x => x.Body.Contains("Clock")))
                {
                    reventionObject.MessageType = MessageType.TIME_CLOCK;
                }
                else
                {
                    reventionObject.MessageType = MessageType.TRANSACTION;
                }
            }
        }
    }
}
