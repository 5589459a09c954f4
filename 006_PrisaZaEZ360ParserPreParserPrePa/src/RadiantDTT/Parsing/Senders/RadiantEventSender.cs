/*
 * Turns a finished packet into the matching domain object and hands it to the parser event module,
 * together with the packet's XML and message IDs. The packet's MessageType selects both the object
 * type and the module callback. Any failure in creating or sending is logged and not rethrown, so
 * the exception never reaches the caller.
 */
using System;
using PrisaZa.EZ360Parser.PreParser.Modules;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Creators.Interfaces;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Models;
using PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Senders.Interfaces;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Data;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Parsing.Senders
{
    internal class RadiantEventSender : IRadiantEventSender
    {
        #region Private Fields

        private readonly IParserObjectCreator _parserObjectCreator;
        private readonly ParserEventModule _parserEventModule;

        #endregion

        #region Constructors

        public RadiantEventSender()
        {
            _parserObjectCreator = new ParserObjectCreator();
            // The module instance is obtained once here and used for every later send.
            _parserEventModule = ParserEventModule.GetInstance();
        }

        #endregion

        #region Public Methods

        public void SendRadiantEventPacket(RadiantEventPacket radiantEventPacket)
        {
            try
            {
                SendObjectToParser(radiantEventPacket);
            }
            catch (Exception ex)
            {
                // Only the error is logged; the packet is not retried here.
                MainLogger.GetLogger.Error("Message sending error.", ex);
            }
        }

        #endregion

        #region Private Methods

        private void SendObjectToParser(RadiantEventPacket radiantEventPacket)
        {
            // MessageType is derived from the events once, for this switch. A type other than
            // these four matches no case, so nothing is sent and nothing is logged.
            switch (radiantEventPacket.MessageType)
            {
                case MessageType.TRANSACTION:
                {
                    // The object is created before the XML and IDs are built, so a creation
                    // failure stops the send before the module is called.
                    var transaction = _parserObjectCreator.CreateObject<Transaction>(radiantEventPacket);
                    _parserEventModule.OnSendTransaction(radiantEventPacket.ParserType, transaction, radiantEventPacket.GetXElement(), radiantEventPacket.GetMessageIDs());
                    break;
                }
                case MessageType.TIME_CLOCK:
                {
                    var timeClock = _parserObjectCreator.CreateObject<TimeClock>(radiantEventPacket);
                    _parserEventModule.OnSendTimeClock(radiantEventPacket.ParserType, timeClock, radiantEventPacket.GetXElement(), radiantEventPacket.GetMessageIDs());
                    break;
                }
                case MessageType.DATA:
                {
                    var data = _parserObjectCreator.CreateObject<Data>(radiantEventPacket);
                    _parserEventModule.OnSendData(radiantEventPacket.ParserType, data, radiantEventPacket.GetXElement(), radiantEventPacket.GetMessageIDs());
                    break;
                }
                case MessageType.CASH_OPERATION:
                {
                    var cashOperation = _parserObjectCreator.CreateObject<CashOperation>(radiantEventPacket);
                    _parserEventModule.OnSendCashOperation(radiantEventPacket.ParserType, cashOperation, radiantEventPacket.GetXElement(), radiantEventPacket.GetMessageIDs());
                    break;
                }
            }
        }

        #endregion
    }
}
