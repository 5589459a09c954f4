/*
 * Keeps registers in a list in memory for the life of the processor. Lookups return the first
 * match by id or by current transaction, and adding the same instance twice is refused with a
 * warning.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Repositories
{
    using System.Collections.Generic;
    using System.Linq;

    using PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities;
    using PrisaZa.BriteFen.Objects.Logging;
    using PrisaZa.BriteFen.Objects.Logging.Abstraction;

    internal class RegisterRepository : IRegisterRepository
    {
        private readonly ILogging _logger;

        private readonly List<XpientRegister> _registers;

        public RegisterRepository()
        {
            _registers = new List<XpientRegister>();
            _logger = MainLogger.GetLogger;
        }

        public XpientRegister GetRegisterById(int registerId)
        {
            return _registers.FirstOrDefault(r => r.Id == registerId);
        }

        public XpientRegister GetRegisterByCurrentTransaction(XpientTransaction transaction)
        {
            return _registers.FirstOrDefault(r => r.CurrentTransaction == transaction);
        }

        public void AddRegister(XpientRegister register)
        {
            // XpientRegister does not override Equals, so this compares instances. A second
            // register with the same Id would be added, but GetRegisterById returns the first one.
            if (_registers.Contains(register))
            {
                _logger.Warning("Register already exist in repository.");
                return;
            }

            _registers.Add(register);
        }
    }
}
