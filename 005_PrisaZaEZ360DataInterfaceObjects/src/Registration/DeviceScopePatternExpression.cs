/*
 * Link row pairing a scope pattern id with an expression id.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class DeviceScopePatternExpression
    {
        public long PatternID { get; set; }
        public long ExpressionID { get; set; }
    }
}
