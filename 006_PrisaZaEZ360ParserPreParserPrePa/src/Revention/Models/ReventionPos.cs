/*
 * Pos and station numbers parsed from a Start POS or Logon message.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Revention.Models
{
    internal class ReventionPos
    {
        public string Pos { get; set; }
        public string Station { get; set; }
    }
}
