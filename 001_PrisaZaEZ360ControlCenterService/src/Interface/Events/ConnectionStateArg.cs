namespace PrisaZa.EZ360ControlCenterService.Interface.Events
{
    /// <summary>
    /// Connection states of the hub link, one for each state of the SignalR connection.
    /// </summary>
    public enum ConnectionStateArg
    {
        Connecting,
        Connected,
        Reconnecting,
        Disconnected
    }
}
