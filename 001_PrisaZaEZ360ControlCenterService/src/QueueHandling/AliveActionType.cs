/*
 * Enumerates alive action kinds, numbered upward from Connect at zero.
 */
namespace PrisaZa.EZ360ControlCenterService.DataModel.QueueHandling
{
    /// <summary>
    /// Alive action enum
    /// </summary>
    public enum AliveActionType
    {
        Connect = 0,
        /// <summary>
        /// Implicitly 1; inserting a member earlier shifts every later value.
        /// </summary>
        Disconnect,
        Reconnect,
        Alive,
        Install,
        DisconnectAllServicesForController,
        DisconnectAll,
        Synchronize
    }
}
