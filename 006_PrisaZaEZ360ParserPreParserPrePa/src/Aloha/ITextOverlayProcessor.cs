using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha
{
    /// <summary>
    /// Processes the text overlay of a spy message
    /// </summary>
    internal interface ITextOverlayProcessor
    {
        /// <summary>
        /// isReopened tells the processor the check was reopened rather than newly started.
        /// </summary>
        void ProcessTextOverlay(SpyMessage spyMessage, bool isReopened);
    }
}
