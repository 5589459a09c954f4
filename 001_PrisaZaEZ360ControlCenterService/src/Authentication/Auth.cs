namespace PrisaZa.EZ360ControlCenterService.DataModel.Authentication
{
    using PrisaZa.EZ360ControlCenterService.DataModel.ServiceHelpers;

    /// <summary>
    /// Holds authentication information when service gets logged in
    /// </summary>
    public class Auth : Alive, IAuthenticationObject
    {
        #region PROPERTIES

        /// <summary>
        /// Gets or sets the URL address.
        /// </summary>
        /// <value>
        /// The URL address.
        /// </value>
        public string URLAddress { get; set; }

        /// <summary>
        /// Gets or sets the external ip.
        /// </summary>
        /// <value>
        /// The external ip.
        /// </value>
        public string ExternalIP { get; set; }

        /// <summary>
        /// Gets or sets the internal ip.
        /// </summary> 
        /// <value>
        /// The internal ip.
        /// </value>
        public string InternalIP { get; set; }

        /// <summary>
        /// Service type
        /// </summary>
        public ServiceType ServiceType { get; set; }

        /// <summary>
        /// Connection library version.
        /// </summary>
        public string ConnctionLibraryVersion { get; set; }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="Auth"/> class.
        /// </summary>
        public Auth()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Auth" /> class.
        /// </summary>
        /// <param name="systemID">The systeme identifier.</param>
        /// <param name="locationId">The location identifier.</param>
        /// <param name="controllerID">The controller identifier.</param>
        /// <param name="serviceName">The service name.</param>
        /// <param name="serviceVersion">The service version.</param>
        public Auth(long systemID, long locationId, long controllerID, string serviceName, string serviceVersion)
        {
            // The properties set here are inherited from Alive, not declared in this class.
            SystemID = systemID;
            LocationID = locationId;
            ControllerID = controllerID;
            ServiceName = serviceName;
            ServiceVersion = serviceVersion;
            // Set explicitly so that every constructor path starting here begins with the
            // undefined service type.
            ServiceType = ServiceType.UNDEFINED;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Auth" /> class.
        /// </summary>
        /// <param name="serviceName">The service name.</param>
        /// <param name="serviceVersion">The service version.</param>
        /// <param name="urlAddress">The URL address.</param>
        public Auth(string serviceName, string serviceVersion, string urlAddress) : this(0, 0, 0, serviceName, serviceVersion)
        {
            // Passes 0 for the system, location and controller ids, so a service created this way
            // carries no address until those are assigned later.
            URLAddress = urlAddress;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Auth"/> class.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="serviceVersion">The service version.</param>
        /// <param name="urlAddress">The URL address.</param>
        /// <param name="serviceSuffix">The service suffix.</param>
        public Auth(string serviceName, string serviceVersion, string urlAddress, string serviceSuffix) : this(serviceName, serviceVersion, urlAddress)
        {
            // Builds on the three-argument constructor, so the ids are also 0 and the type is
            // UNDEFINED here.
            ServiceSuffix = serviceSuffix;
        }
        #endregion

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The text contains a newline, so it spans two lines in a log entry; the system id and
            // URL are left out of it.
            return $"Service: {ServiceName}, version: {ServiceVersion}\nLocationID: {LocationID}, ControllerID: {ControllerID}";
        }
    }

    /// <summary>
    /// Holds authentication information when service gets logged in
    /// </summary>
    public class DCAuthentication : IAuthenticationObject
    {
        #region PROPERTIES

        /// <summary>
        /// Gets or sets the URL address.
        /// </summary>
        /// <value>
        /// The URL address.
        /// </value>
        public string URLAddress { get; set; }

        /// <summary>
        /// Gets or sets the internal ip.
        /// </summary>
        /// <value>
        /// The internal ip.
        /// </value>
        public string InternalIP { get; set; }

        /// <summary>
        /// Gets or sets the environment.
        /// </summary>
        /// <value>
        /// The environment.
        /// </value>
        public string Environment { get; set; }
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; set; }
        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string UserName { get; set; }

        /// <summary>
        /// Connection library version.
        /// </summary>
        public string ConnctionLibraryVersion { get; set; }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="DCAuthentication"/> class.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        public DCAuthentication(string environment, string userName, string password)
        {
            // Only the credentials and environment are set here; URLAddress, InternalIP and the
            // library version stay null until assigned.
            Environment = environment;
            UserName = userName;
            Password = password;
        }

        #endregion
    }

    /// <summary>
    /// Interface for common properties of auth object.
    /// </summary>
    public interface IAuthenticationObject
    {
        #region PROPERTIES

        /// <summary>
        /// Gets or sets the URL address.
        /// </summary>
        /// <value>
        /// The URL address.
        /// </value>
        string URLAddress { get; set; }

        /// <summary>
        /// Gets or sets the internal ip.
        /// </summary>
        /// <value>
        /// The internal ip.
        /// </value>
        string InternalIP { get; set; }

        /// <summary>
        /// Connection library version.
        /// </summary>
        string ConnctionLibraryVersion { get; set; }

        #endregion
    }
}
