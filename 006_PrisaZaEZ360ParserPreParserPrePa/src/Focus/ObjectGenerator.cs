/*
 * Creates a pre-parser transaction object of any requested type, filling its number, times and
 * location from a FocusObject.
 */
using PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Models;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Focus
{
    internal class ObjectGenerator
    {
        #region Public Methods

        public T GenerateObject<T>(FocusObject focusObject) where T :IPreParserObject,new()
        {
            // All times come from the earliest message, so an empty collection fails here.
            var obj = new T()
            {
                NumberRaw = focusObject.Key,
                Utc = focusObject.MessageModel.Message.Utc,
                UtcTime = focusObject.MessageModel.Message.UtcTime,
                LocalTime = focusObject.MessageModel.Message.LocalTime,
                Location = focusObject.Location
            };
            return obj;
        }
        #endregion Public Methods
    }
}
