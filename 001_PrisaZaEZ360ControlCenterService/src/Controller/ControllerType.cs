/*
 * Lists controller kinds as explicitly numbered enum values, leaving gaps between numbered groups.
 */
namespace PrisaZa.EZ360ControlCenterService.DataModel.Controller
{
    /// <summary>
    /// Controller types
    /// </summary>
    public enum ControllerType
    {
        UNDEFINED = 0,
        EZUDVR = 1,
        ZENSALIXNVR = 10,
        ZENSALIXPOS = 11,
        FDVUNIT = 20,
        SERVER = 100
    }
}
