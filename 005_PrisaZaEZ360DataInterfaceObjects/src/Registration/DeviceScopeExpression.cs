/*
 * One scope string with flags for exact, starts-with, ends-with and contains matching; the type
 * itself applies none of them.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class DeviceScopeExpression
    {
        public long ExpressionID { get; set; }
        public string Scope { get; set; }
        public bool ExactMatch { get; set; }
        public bool StartsWith { get; set; }
        public bool EndsWith { get; set; }
        public bool Contains { get; set; }
    }
}
