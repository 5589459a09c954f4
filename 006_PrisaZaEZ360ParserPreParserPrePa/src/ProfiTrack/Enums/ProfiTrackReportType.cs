namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.Enums
{
    /// <summary>
    /// Enumerates a list of the report types.
    /// </summary>
    public enum ProfiTrackReportType
    {
        /// <summary>
        /// UNDEFINED is 0, so an unset field holds it by default.
        /// </summary>
        UNDEFINED = 0,
        FUEL_METERS = 1,
        FUEL_DIP = 2,
        FUEL_TEST = 3,
        FUEL_DELIVERY = 4,
        FUEL_DRIVEOFF = 5
    }
}
