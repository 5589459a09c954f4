/*
 * Base for the SoftPOS strategies: the constructor gives each a property setter over the parser's
 * repository and the shared event module, and subclasses implement Parse for one XML child.
 */
using PrisaZa.EZ360Parser.PreParser.Modules;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS
{
    internal abstract class ObjectPreParser : IObjectPreParser
    {
        protected SoftPOSPreParser _baseParser;
        protected PropertySetter _propertySetter;
        protected readonly ParserEventModule _parserEventModule;

        public ObjectPreParser(SoftPOSPreParser baseParser)
        {
            _baseParser = baseParser;
            _propertySetter = new PropertySetter(_baseParser.Repository);
            _parserEventModule = Modules.ParserEventModule.GetInstance();
        }

        public abstract void Parse(System.Xml.Linq.XElement body, SoftMessage message, double timeDifference);
    }
}
