namespace PrisaZa.BriteFen.Objects.Communication
{
    /// <summary>
    /// Specify a mode for text overlay in display service
    /// </summary>
    public enum TextOverlayMode
    {
        /// <summary>
        /// The values are fixed explicitly, so the numbers stay stable if members are reordered.
        /// </summary>
        Default = 0,
        Append = 1,
        Replace = 2,
        Overflow = 3
    }

    /// <summary>
    /// Specify a service name (type) that will accept the request for the service
    /// </summary>
    public enum ServiceTypes
    {
        /// <summary>
        /// The value is set explicitly. Any other service number used for requests must not repeat
        /// it.
        /// </summary>
        PreParser = 9
    }
}
