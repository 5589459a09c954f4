namespace PrisaZa.EZ360DataInterface.Objects.Commands.Monitoring
{
    /// <summary>
    /// Ejecutes the stored procedure uspServer_GetReportDefinitions
    /// </summary>
    public class GetReportDefinitionsCommand { }
}
