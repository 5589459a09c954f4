namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    /// <summary>
    /// <para>
    /// Simple helper class which points to object for location with <see cref="LocationID"/>
    /// </para>
    /// <para>
    /// And also shows if this instance of object is <see cref="IsNewRegistration"/>. And if it is not then it shows if
    /// <see cref="AccountStatusChanged"/> and <see cref="PaymentStatusChanged"/> as <c>boolean</c> values
    /// </para>
    /// </summary>
    public class LocationIdentity
    {
        /// <summary>
        /// LocationID may be null.
        /// </summary>
        public long? LocationID { get; set; }
        public bool IsNewRegistration { get; set; }

        /// <summary>
        /// Both change flags are meaningful only when IsNewRegistration is false.
        /// </summary>
        public bool AccountStatusChanged { get; set; }
        public bool PaymentStatusChanged { get; set; }
    }
}
