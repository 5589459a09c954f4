/*
 * Fills shared fields of pre-parsed objects for the strategies: the register, the raw XML text and
 * the number string. Registers are looked up in the repository and built on the location's
 * controller when missing.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.SoftPOS
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using PrisaZa.BriteFen.Objects;
    using PrisaZa.BriteFen.Objects.CashOperations;
    using PrisaZa.BriteFen.Objects.Locations;
    using PrisaZa.BriteFen.Objects.Logging;
    using PrisaZa.BriteFen.Objects.Logging.Abstraction;
    using PrisaZa.BriteFen.Objects.TimeClocks;
    using PrisaZa.BriteFen.Objects.Transactions;

    internal class PropertySetter
    {
        private readonly ILogging _logger;
        private BriteFen.Objects.Repository repository;

        public PropertySetter(Repository repository)
        {
            this.repository = repository;
            _logger = MainLogger.GetLogger;
        }

        internal void SetRegister(IPreParserObject @object, int registerNumber)
        {

            // A register matches only when its number and its controller's location both equal the
            // object's; a missing Register element arrives here as number 0.
            var register = repository.Registers.Values.FirstOrDefault(r => r.Number == registerNumber && r.Controller.Location.ID == @object.Location.ID);

            if (register == null)
            {
                var controller = @object.Location.GetController();

                if(controller != null)
                {
                    // The new register is assigned to the object only; this method does not add it
                    // to the repository.
                    register = new Register()
                    {
                        Number = registerNumber,
                        Controller = controller
                    };
                }
                else
                {
                    _logger.Error($"Cannot find controller for location (LocationID: {@object.Location.ID}).");
                    // Without a controller the object's Register is left as it was.
                    return;
                }
            }

            @object.Register = register;
        }

        /// <summary>
        /// Adding TimeDifference to an element that already has that attribute throws.
        /// </summary>
        internal void SetRawData(IPreParserObject @object, XElement body, double timeDifference = 0)
        {
            //append timeDiff, for compare waiter and register timestamps            
            body.Add(new XAttribute("TimeDifference", timeDifference.ToString()));

            //build proper xml structure
            var stream = new XElement("Stream");
            stream.Add(new XElement("Content"));
            // The body still belongs to the parsed message document, so LINQ to XML adds a copy,
            // giving text like <Stream><Content><Order ...
            // TimeDifference="5000"/></Content></Stream>.
            stream.Element("Content").Add(body);
            
            //remove massively empty characters from string
             @object.RawData = stream.ToString().Trim();
        }

        internal void SetNumber(IPreParserObject @object, int transactionNumber)
        {
            @object.NumberRaw = transactionNumber.ToString();
        }
    }    
}
