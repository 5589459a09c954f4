using System.Xml;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Capri.Recognition
{
    /// <summary>
    /// Defines behaviour of the <see cref="Recognition{T}"/> object.
    /// </summary>
    internal interface IRecognition
    {
        /// <summary>
        /// Parses XML from capri system.
        /// </summary>
        /// <param name="body"><see cref="XmlNode"/> body which should be parsed.</param>
        /// <param name="message"><see cref="Message"/> object from which body was taken. Will be updated acordingly.</param>
        void Recognise(XmlNode body, Message message);
    }
}
