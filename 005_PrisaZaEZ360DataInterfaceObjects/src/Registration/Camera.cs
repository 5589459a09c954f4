using PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    /// <summary>Camera Object</summary>
    public class Camera : CameraDatabaseModel
    {
        /// <summary>Model of the camera</summary>
        public CameraModel Model { get; set; }
    }

}
