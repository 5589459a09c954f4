namespace PrisaZa.EZ360ControlCenterService.Interface.Events
{
    using System;

    /// <summary>
    /// Carries the state the hub link has just entered.
    /// </summary>
    public class StateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the new state.
        /// </summary>
        public ConnectionStateArg NewState { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StateChangeEventArgs"/> class.
        /// </summary>
        /// <param name="newState">The new state.</param>
        public StateChangeEventArgs(ConnectionStateArg newState)
        {
            NewState = newState;
        }
    }
}
