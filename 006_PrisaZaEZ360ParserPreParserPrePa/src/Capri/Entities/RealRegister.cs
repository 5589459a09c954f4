/*
 * Per-register state: the latest business-day key seen and whether training mode is on, both
 * changed by recognizers.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Entities
{
    public class RealRegister
    {
        public int RegisterId { get; }
        public bool TrainingOn { get; set; }
        public int BussinessDayKey { get; set; }

        public RealRegister(int registerId)
        {
            RegisterId = registerId;
        }
    }
}
