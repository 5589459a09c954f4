/*
 * Pairs an item number with its name for later lookup by number.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models
{
    internal class RadiantOverlayProduct
    {
        #region Properties

        public int Number { get; set; }

        public string Name { get; set; }

        #endregion
    }
}
