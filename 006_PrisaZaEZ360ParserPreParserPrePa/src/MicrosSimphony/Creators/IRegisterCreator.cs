/*
 * Gets a SimphonyRegister for a given SimphonyEvent, taking no other input.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Creators
{
    interface IRegisterCreator
    {
        SimphonyRegister GetRegister(SimphonyEvent simEvent);
    }
}
