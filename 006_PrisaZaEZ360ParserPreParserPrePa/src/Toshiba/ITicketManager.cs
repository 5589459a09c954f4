using PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba.Entities;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Toshiba
{
    /// <summary>
    /// Manages ToshibaTickets by adding them to temporary or permanent archive and destroying them after sending to the EZMServer
    /// </summary>
    /// <remarks>
    /// Archive ivar in this interface is just a plane list of IToshibaTickets
    /// TemporaryArchive holds ToshibaTickets that are not ready to be sent, e.g. transaction not completed yet
    /// It is especially useful when pararller threads want to send tickets at the same time.
    /// You just add ticket to the archive having in mind that it is (or not) ready and call method
    /// `ChooseProperEndpointForTicketAndSendItThere` so that ticket is sent to the MServer or added to the temporary archive
    /// without your concern.
    /// Method `ReadTemporaryArchive` should be called after after adding ticket to a temporary archive
    /// and after sending all parrallel tickets. This method read temporary archive to find tickets
    /// that are ready and should be sent to the EZMServer or reinserted back to the archive
    /// </remarks>
    internal interface ITicketManager
    {
        /// <summary>
        /// The caller hands over every ticket. Whether it is sent now or held in the temporary
        /// archive is decided here, so callers never check readiness themselves.
        /// </summary>
        void ChooseProperEndpointForTicketAndSendItThere(ToshibaTicket ticket);
    }
}
