using PrisaZa.BriteFen.Objects.Parsers.Events;
using System;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000
{
    internal interface INotifyPreParser
    {
        event EventHandler<ParserInformationEventArgs> NotifyPreParser;

        event EventHandler<ParserInformationEventArgs> BeginNewDay;

        /// <summary>
        /// Has the event-handler signature, so it can be attached directly to another
        /// NotifyPreParser event to forward it.
        /// </summary>
        void OnNotifyPraser(object sender, ParserInformationEventArgs e);

        /// <summary>
        /// Takes no arguments; any day information has to come from the implementation.
        /// </summary>
        void OnBeginNewDay();

        /// <summary>
        /// Used to send notification to service about the information
        /// </summary>
        /// <param name="information"></param>
        void OnInformation(String information);

        /// <summary>
        /// Used to send notification to service about the warning
        /// </summary>
        /// <param name="information"></param>
        void OnWarning(String information);

        /// <summary>
        /// Used to send notification to service about the error
        /// </summary>
        /// <param name="information"></param>
        void OnError(String information, Exception exception, PrisaZa.BriteFen.Objects.Messages.Message message);
    }
}
