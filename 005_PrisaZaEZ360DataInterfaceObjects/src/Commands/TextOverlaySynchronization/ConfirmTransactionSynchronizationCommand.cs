/*
 * Request payload that holds a batch of synchronization record IDs as an array of 64-bit integers.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Commands.TextOverlaySynchronization
{
    public class ConfirmTransactionSynchronizationCommand
    {
        public long[] SynchronizationIds { get; set; }
    }
}
