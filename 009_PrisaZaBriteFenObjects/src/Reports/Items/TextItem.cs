/*
 * A named report item that stores one fixed string, reports its kind as text, and prints as that
 * string.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Reports.Items
{
    public class TextItem : ReportItem
    {
        public string Value { get; }

        public override ReportItemType Type => ReportItemType.Text;
        
        public TextItem(string name, string value) : base(name)
        {
            Value = value;
        }

        /// <summary>
        /// Returns Value unchanged, so an item built with a null value gives null here.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }
}
