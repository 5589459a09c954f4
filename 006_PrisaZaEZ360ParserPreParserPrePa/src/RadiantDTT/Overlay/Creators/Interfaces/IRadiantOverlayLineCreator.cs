/*
 * Declares how overlay text lines are built from parsed Radiant events. Most methods take one
 * RadiantEvent and a StringBuilder that the caller passes in to receive the line. A caller can
 * therefore build a whole overlay by calling them in turn on the same builder. The few methods
 * with other signatures are noted on their declarations.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using System.Text;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Creators.Interfaces
{
    internal interface IRadiantOverlayLineCreator
    {
        void CreateStartTranLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateCollectTranLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateChangeDestLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateEndTranLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateTotalLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreatePaymentLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateRegisterOperationLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateMiscLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateReprintLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateBreakLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateSvcLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateLineOpener(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        /// <summary>
        /// Takes a name in addition to the event. Its counterpart Create1PartOfRemoveItemLine has
        /// no builder parameter.
        /// </summary>
        void Create2PartOfRemoveItemLine(RadiantEvent radiantEvent, string name, StringBuilder stringBuilder);

        void CreateTimeClockTranLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        void CreateCashDrawerLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        /// <summary>
        /// Takes a decimal totalDiff from the caller in addition to the event.
        /// </summary>
        void CreateChangeLine(RadiantEvent radiantEvent, StringBuilder stringBuilder, decimal totalDiff);

        /// <summary>
        /// Has no StringBuilder parameter and returns an int instead.
        /// </summary>
        int Create1PartOfRemoveItemLine(RadiantEvent radiantEvent);

        RadiantOverlayProduct CreateSideItemLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);

        /// <summary>
        /// Like CreateSideItemLine, it returns a RadiantOverlayProduct as well as receiving the
        /// builder.
        /// </summary>
        RadiantOverlayProduct CreateItemLine(RadiantEvent radiantEvent, StringBuilder stringBuilder);
    }
}
