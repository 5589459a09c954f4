/*
 * Declares a store of XpientRegister objects. Registers can be found by register id or by the
 * transaction currently on them.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Repositories
{
    internal interface IRegisterRepository
    {
        XpientRegister GetRegisterById(int registerId);
        XpientRegister GetRegisterByCurrentTransaction(XpientTransaction transaction);
        void AddRegister(XpientRegister register);
    }
}
