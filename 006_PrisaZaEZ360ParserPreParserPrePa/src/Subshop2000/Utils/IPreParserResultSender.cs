/*
 * Declares events through which pre-parser results are published: transactions, cash drops, time
 * clocks, data messages and report messages. Each event has a matching On method that takes the
 * result object, the posoutput XElement it came from and an array of long ids.
 */
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils
{
    internal interface IPreParserResultSender
    {
        event EventHandler<ParsingResultEventArgs<Transaction>> SendTransaction;

        event EventHandler<ParsingResultEventArgs<CashOperation>> SendCashDrop;

        event EventHandler<ParsingResultEventArgs<TimeClock>> SendTimeClock;

        event EventHandler<ParsingResultEventArgs<Message>> SendData;

        event EventHandler<ParsingResultEventArgs<Message>> SendReport;

        void OnSendReport(Message m, XElement posoutput, long[] ids);
        /// <summary>
        /// Cash drops are carried as CashOperation, which matches the argument type of the
        /// SendCashDrop event.
        /// </summary>
        void OnSendCashDrop(CashOperation cd, XElement posoutput, long[] ids);
        void OnSendTransaction(Transaction t, XElement posoutput, long[] ids);
        void OnSendTimeClock(TimeClock tc, XElement posoutput, long[] ids);
        void OnSendData(Message m, XElement posoutput, long[] ids);
    }
}
