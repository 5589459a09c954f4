/*
 * Copies a Simphony event's register number and name into a new SimphonyRegister, with no lookup
 * or caching.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Creators
{
    internal class RegisterCreator : IRegisterCreator
    {
        public SimphonyRegister GetRegister(SimphonyEvent simEvent)
        {
            return new SimphonyRegister(simEvent.RegisterId, simEvent.RegisterName);
        }
    }
}
