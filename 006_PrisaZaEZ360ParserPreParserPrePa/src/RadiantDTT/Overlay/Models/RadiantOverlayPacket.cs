/*
 * Holds a rolling window of overlays for one camera and joins their bodies into one text block. An
 * insert drops the oldest overlay when the window is over its line budget and skips an overlay
 * whose timestamp is already held. The time-span overload first empties the window after a long
 * enough gap. GetCompactOverlay rebuilds the text from the current window on each call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models
{
    internal class RadiantOverlayPacket
    {
        #region Constructors

        public RadiantOverlayPacket(short maxLineLength)
        {
            _radiantOverlays = new List<RadiantOverlay>();
            _compactOverlay = new StringBuilder();
            _maxLineLength = maxLineLength;
        }

        #endregion

        #region Public Members

        public void InsertRadiantOverlay(RadiantOverlay radiantOverlay, int maxLineCount)
        {
            // Each overlay's lines are counted, plus one extra per body longer than the max line
            // length. The check runs before the new overlay is added and removes at most one
            // overlay. For example, with a limit of 5 and bodies of 3 and 2 lines, one of them
            // over-long, 3+2+1=6 is over 5, so the oldest goes.
            if (_radiantOverlays.Sum(x => x.LineCount) + _radiantOverlays.Count(x => x.Body.Length > _maxLineLength) > maxLineCount)
            {
                _radiantOverlays.RemoveAt(0);
            }
            if (_radiantOverlays.All(x => x.LocalDateTime != radiantOverlay.LocalDateTime))
            {
                _radiantOverlays.Add(radiantOverlay);
            }
        }

        public void InsertRadiantOverlay(RadiantOverlay radiantOverlay, int maxLineCount, int displayTimeSpan)
        {
            if (_radiantOverlays.Any())
            {
                RadiantOverlay previousRadiantOverlay = _radiantOverlays.Last();
                // Clears only for a different key arriving more than displayTimeSpan seconds
                // later. For example, with a span of 30, a previous overlay at 10:00:00 and a new
                // one at 10:00:31 gives 31 > 30, so the window clears.
                if (previousRadiantOverlay.Key != radiantOverlay.Key
                    && (radiantOverlay.LocalDateTime - previousRadiantOverlay.LocalDateTime).TotalSeconds > displayTimeSpan)
                {
                    _radiantOverlays.Clear();
                    _compactOverlay.Clear();
                }
            }
            InsertRadiantOverlay(radiantOverlay, maxLineCount);
        }

        public string GetCompactOverlay()
        {
            _compactOverlay.Clear();
            foreach (RadiantOverlay item in _radiantOverlays)
            {
                if (_compactOverlay.Length == 0)
                {
                    _compactOverlay.Append(item.Body);
                }
                else
                {
                    _compactOverlay.Append("\n" + item.Body);
                }
            }
            return _compactOverlay.ToString();
        }

        #endregion

        #region Fields

        private readonly IList<RadiantOverlay> _radiantOverlays;
        private readonly StringBuilder _compactOverlay;
        private readonly int _maxLineLength;

        #endregion
    }
}
