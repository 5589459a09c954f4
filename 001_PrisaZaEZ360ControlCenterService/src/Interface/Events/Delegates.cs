namespace PrisaZa.EZ360ControlCenterService.Interface.Events
{
    using System;
    using PrisaZa.EZ360ControlCenterService.DataModel.Communication;

    /// <summary>
    /// Raised when the hub link changes its state.
    /// </summary>
    public delegate void StateChangeEventHandler(ControlCenterServiceInterface sender, StateChangeEventArgs e);

    /// <summary>
    /// Raised when an alive was sent to the hub; sendFromHub tells that the hub asked for it.
    /// </summary>
    public delegate void AliveSentEventHandler(bool sendFromHub, DateTime aliveDateTime, ControlCenterServiceInterface sender);

    /// <summary>
    /// Raised when the hub sends a message (Action or ReceiveAction).
    /// </summary>
    public delegate void ActionEventHandler(MessageProtocol parameters, ControlCenterServiceInterface sender);

    /// <summary>
    /// Raised when the hub link meets an error.
    /// </summary>
    public delegate void ErrorEventHandler(Exception ex, ControlCenterServiceInterface sender);
}
