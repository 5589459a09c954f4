using PrisaZa.EZ360Parser.PreParser.PreParsers.Uniwell.Models;
using PrisaZa.BriteFen.Objects.Transactions;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Uniwell
{
    /// <summary>
    /// Class for generate Transaction and Timeclock objects with filled base properties.
    /// </summary>
    internal class ObjectGenerator
    {
        /// <summary>
        /// Base properties come from the first message, so Messages must not be empty.
        /// </summary>
        internal T GenerateObject<T>(UniwellObject uniwellObject) where T : IPreParserObject, new()
        {
            var message = uniwellObject.Messages.First();
            var uniwellEntity = new T();
            // "HH" is the 24-hour clock, so morning and evening times give different numbers,
            // e.g. 01:00 gives "01" and 13:00 gives "13".
            uniwellEntity.NumberRaw = message.UtcTime.ToString("yyMMddHHmmssff");
            uniwellEntity.Utc = message.Utc;
            uniwellEntity.UtcTime = message.UtcTime;
            uniwellEntity.LocalTime = message.LocalTime;
            uniwellEntity.Location = uniwellObject.Location;

            return uniwellEntity;
        }
    }
}
