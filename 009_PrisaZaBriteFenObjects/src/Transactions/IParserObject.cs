using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.BriteFen.Objects.Transactions
{
    /// <summary>
    /// Fields shared by every parsed object. UtcTime and Utc should describe the same instant.
    /// </summary>
    public interface IParserObject
    {
        Location Location { get; set; }

        Locations.Register Register { get; set; }

        Locations.Employee Employee { get; set; }

        System.DateTime LocalTime { get; set; }

        System.DateTime UtcTime { get; set; }

        long Utc { get; set; }

        int BusinessDayKey { get; set; }

        string NumberRaw { get; set; }

        /// <summary>
        /// Целочисленный номер Number из NumberRaw, для простоты поиска и сравнения
        /// </summary>
        long Number { get; }
    }
}
