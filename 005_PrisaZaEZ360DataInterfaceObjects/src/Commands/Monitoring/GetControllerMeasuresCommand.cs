namespace PrisaZa.EZ360DataInterface.Objects.Commands.Monitoring
{
    /// <summary>
    /// Execute the stored procedure uspMonitoring_GetControllerMeasures
    /// </summary>
    public class GetControllerMeasuresCommand { }
}
