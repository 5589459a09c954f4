/*
 * Turns each result of a sub-parser into an event. Every On method wraps the object, its XML and
 * the source message ids in a ParsingResultEventArgs, then raises the matching event with this
 * sender as source. Reports and plain data share the Message payload but travel on separate
 * events, so a subscriber must pick the right one.
 */
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils
{
    /// <summary>
    /// Raises the result events of the sub-parsers; the pre-parser hands them on to the
    /// ParserEventModule.
    /// </summary>
    internal class PreParserResultSender : IPreParserResultSender
    {
        /// <summary>
        /// Raised by OnSendTransaction; cash drops have their own event.
        /// </summary>
        public event EventHandler<ParsingResultEventArgs<Transaction>> SendTransaction;

        public event EventHandler<ParsingResultEventArgs<CashOperation>> SendCashDrop;

        public event EventHandler<ParsingResultEventArgs<TimeClock>> SendTimeClock;

        public event EventHandler<ParsingResultEventArgs<Message>> SendData;

        public event EventHandler<ParsingResultEventArgs<Message>> SendReport;

        public void OnSendReport(Message m, XElement posoutput, long[] ids)
        {
            // With no subscriber the null-conditional call does nothing, so the result is dropped
            // without an error.
            SendReport?.Invoke(this, new ParsingResultEventArgs<Message>(m, posoutput, ids));
        }

        public void OnSendCashDrop(CashOperation cd, XElement posoutput, long[] ids)
        {
            SendCashDrop?.Invoke(this, new ParsingResultEventArgs<CashOperation>(cd, posoutput, ids));
        }

        public void OnSendTransaction(Transaction t, XElement posoutput, long[] ids)
        {
            SendTransaction?.Invoke(this, new ParsingResultEventArgs<Transaction>(t, posoutput, ids));
        }

        public void OnSendTimeClock(TimeClock tc, XElement posoutput, long[] ids)
        {
            SendTimeClock?.Invoke(this, new ParsingResultEventArgs<TimeClock>(tc, posoutput, ids));
        }

        public void OnSendData(Message m, XElement posoutput, long[] ids)
        {
            SendData?.Invoke(this, new ParsingResultEventArgs<Message>(m, posoutput, ids));
        }
    }
}
