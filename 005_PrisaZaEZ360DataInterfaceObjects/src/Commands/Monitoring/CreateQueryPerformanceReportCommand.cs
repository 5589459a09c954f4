namespace PrisaZa.EZ360DataInterface.Objects.Commands.Monitoring
{
    /// <summary>
    /// Ejecutes the stored procedure uspQueryPerformanceReport_Create 
    /// </summary>
    public class CreateQueryPerformanceReportCommand { }
}
