/*
 * Result of a location integration run. It holds the controllers that registered and the locations
 * that failed, each failure paired with the exception it raised.
 */
using PrisaZa.EZ360DataInterface.Objects.Registration;
using System;

namespace PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations.SOLLETIX
{
    public class SOLLETIXLocationIntegrationResult
    {
        public ControllerInstance[] RegisteredControllers { get; set; }
        public SOLLETIXLocationException[] InvalidRequests { get; set; }

        /// <summary>
        /// Both arrays start empty rather than null, so a result with nothing in it can still be
        /// enumerated safely.
        /// </summary>
        public SOLLETIXLocationIntegrationResult()
        {
            RegisteredControllers = new ControllerInstance[0];
            InvalidRequests = new SOLLETIXLocationException[0];
        }
    }

    /// <summary>
    /// Keeps the failing location and its exception together, so the failed input can be reported
    /// alongside its error.
    /// </summary>
    public class SOLLETIXLocationException
    {
        public SOLLETIXLocation Location { get; set; }
        public Exception Exception { get; set; }

        public SOLLETIXLocationException(SOLLETIXLocation location, Exception exception)
        {
            Location = location;
            Exception = exception;
        }
    }
}
