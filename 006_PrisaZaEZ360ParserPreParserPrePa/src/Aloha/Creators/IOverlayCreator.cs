using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Creators
{
    /// <summary>
    /// Interface for creators of each stype of overlay.  Each overlay needs a different method of data extraction and placement.  This interface 
    /// provides a common ingredient for each subsequent manipulator.
    /// </summary>
    internal interface IOverlayCreator
    {
        /// <summary>
        /// Main interface method through which data gets overlaid
        /// </summary>
        /// <param name="spyMessage">The full message, which has already been filtered down to only contain processing instructions 
        /// and basic containers</param>
        /// <returns>
        /// An AlohaOverlay object that has been populated
        /// </returns>
        AlohaOverlay CreateOverlay(SpyMessage spyMessage, bool isReopened);
    }
}
