namespace PrisaZa.EZ360ControlCenterService.DataModel.Communication.ResponseHandler
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds response parameters
    /// </summary>
    public class ResponseParameters
    {
        /// <summary>
        /// Gets or sets the method call identifier.
        /// </summary>
        /// <value>
        /// The method call identifier.
        /// </value>
        public Guid MethodCallId { get; set; }
    }

    /// <summary>
    /// Interface for creation of response handlers
    /// </summary>
    public interface IResponseHandlers
    {
        /// <summary>
        /// Method for dispatching all call method responses
        /// </summary>
        Task MethodResponseHandler(ResponseParameters response);
    }
}
