using System.Collections.Generic;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities
{
    /// <summary>
    /// The registers seen so far, one RealRegister per register id, kept for the life of the
    /// parse engine.
    /// </summary>
    public class RegisterList
    {
        private readonly Dictionary<int, RealRegister> _registers = new Dictionary<int, RealRegister>();

        /// <summary>
        /// Returns null for a register id not added yet.
        /// </summary>
        public RealRegister GetRegister(int registerId)
        {
            _registers.TryGetValue(registerId, out RealRegister register);
            return register;
        }

        /// <summary>
        /// Adding an id already in the list keeps the existing register and its state.
        /// </summary>
        public void AddRegister(int registerId)
        {
            if (!_registers.ContainsKey(registerId))
            {
                _registers.Add(registerId, new RealRegister(registerId));
            }
        }

        public IEnumerable<RealRegister> GetRegisters()
        {
            return _registers.Values;
        }
    }
}
