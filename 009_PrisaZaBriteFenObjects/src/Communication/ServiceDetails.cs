namespace PrisaZa.BriteFen.Objects.Communication
{
    /// <summary>
    /// Describes one service as a controller within a location.
    /// </summary>
    public class ServiceDetails : DBObject
    {
        // This property is used when we need to filter a Identifier on a specific Location
        public long LocationID { get; set; }
        // This property is where we need to get identifier. e.g. for 15/SIM would be -> 15 (Store Virtual ID)
        public long ControllerID { get; set; }
        public long ModelID { get; set; }
        public string Identifier { get; set; }
        // This property returns the optional listener e.g. http://localhost:3000
        public string ControllerInterfaceURLOptional { get; set; }
        public string ControllerInterfaceURLOptionalExtended { get; set; }
        /// <summary>
        /// -1 is the initial value until a version identifier is assigned.
        /// </summary>
        public long ServiceVersionID { get; set; } = -1;
    }
}
