/*
 * Adds a user ID and a definition ID to an OffsiteStorageSearch.
 */
namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class OffsiteStorageModel : OffsiteStorageSearch
    {
        public long UserId { get; set; }
        public long DefinitionId { get; set; }
    }
}
