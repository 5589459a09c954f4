/*
 * Relays notes from the Subshop2000 sub-parsers to whoever subscribes, wrapping each note in
 * ParserInformationEventArgs with a priority. Information, warnings and errors go out through
 * NotifyPreParser; the start of a business day goes out through BeginNewDay.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000
{
    /// <summary>
    /// Passes the sub-parsers' notes and the start of a new business day to the pre-parser.
    /// </summary>
    internal class PreParserNotifier : INotifyPreParser
    {
        public event EventHandler<ParserInformationEventArgs> NotifyPreParser;

        public event EventHandler<ParserInformationEventArgs> BeginNewDay;

        public void OnNotifyPraser(object sender, ParserInformationEventArgs e)
        {
            // With no subscriber, the note is dropped silently.
            NotifyPreParser?.Invoke(sender, e);
        }

        public void OnBeginNewDay()
        {
            // The sender is this notifier itself, not the sub-parser that detected the new day.
            BeginNewDay?.Invoke(this, new ParserInformationEventArgs(InformationPriority.INFORMATION, "Begin new day"));
        }

        public void OnInformation(String information)
        {
            OnNotifyPraser(this, new ParserInformationEventArgs(InformationPriority.INFORMATION, information));
        }

        public void OnWarning(String information)
        {
            OnNotifyPraser(this, new ParserInformationEventArgs(InformationPriority.WARNING, information));
        }

        public void OnError(String information, Exception exception, Message message)
        {
            OnNotifyPraser(this, new ParserInformationEventArgs(InformationPriority.ERROR,
                String.Format("{0} (MessageID={1}) {2}", information, message?.ID, exception?.Message)));
        }
    }
}
