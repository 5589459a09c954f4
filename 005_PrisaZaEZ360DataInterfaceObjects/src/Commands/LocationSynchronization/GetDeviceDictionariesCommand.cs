namespace PrisaZa.EZ360DataInterface.Objects.Commands.LocationSynchronization
{
    /// <summary>
    /// Recover information related to the Device type cataloge. This is done  through the command  uspServer_GetDeviceDictionaries
    /// </summary>
    public class GetDeviceDictionariesCommand { }
}
