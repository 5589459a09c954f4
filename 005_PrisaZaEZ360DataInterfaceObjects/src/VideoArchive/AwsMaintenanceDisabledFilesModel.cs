/*
 * Names one camera by location, controller and a camera number held as a long.
 */
namespace PrisaZa.EZ360DataInterface.Objects.VideoArchive
{
    public class AwsMaintenanceDisabledFilesModel
    {
        public long LocationId { get; set; }
        public long ControllerId { get; set; }
        public long CameraNumber { get; set; }
    }
}
