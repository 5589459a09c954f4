/*
 * Holds one overlay text block with its register, transaction and local time.
 */
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models
{
    internal class RadiantOverlay
    {
        #region Properties

        public String Key { get; set; }

        public String RegisterId { get; set; }

        public String TransactionId { get; set; }

        public String Body { get; set; }

        /// <summary>
        /// The body is trimmed first, so "a\nb\n" counts 2 lines and an empty body counts 1.
        /// </summary>
        public int LineCount
        {
            get { return Body.Trim().Split('\n').Length; }
        }

        public DateTime LocalDateTime { get; set; }

        #endregion
    }
}
