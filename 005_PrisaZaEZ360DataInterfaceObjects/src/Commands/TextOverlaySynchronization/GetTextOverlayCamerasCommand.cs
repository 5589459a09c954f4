namespace PrisaZa.EZ360DataInterface.Objects.Commands.TextOverlaySynchronization
{
    /// <summary>
    /// Command para obtener las camaras asocidas a un dispositivo
    /// </summary>
    public class GetTextOverlayCamerasCommand
    {
        /// <summary>
        /// Represent the id of controller
        /// </summary>
        public long ControllerId { get; set; }
    }
}
