/*
 * Builds an unsaved Location, marked IsNew, from the given fields; DisplayAs falls back to the
 * name when it is not supplied.
 */
namespace PrisaZa.BriteFen.Objects.Locations.Creator
{
    public class LocationGenerator
    {
        public Location CreateLocation(
            Brand brand,
            System.Guid guid,
            string name,
            string displayAs = null,
            string identification = null,
            char status = 'Y',
            string countryCode = null,
            string currencyCode = null,
            string languageCode = null,
            string timezoneName = null,
            short utc = default(short))
        {
            if(displayAs == null)
            {
                displayAs = name;
            }

            // The initializer runs after Location's constructor, so the null defaults of
            // countryCode, currencyCode and languageCode replace the US, USD and EN-US values the
            // constructor sets. Callers who want codes must pass them explicitly. Status defaults
            // to 'Y' and UTC to 0.
            var location = new Location
            {
                Brand = brand,
                CountryCode = countryCode,
                CurrencyCode = currencyCode,
                DisplayAs = displayAs,
                GUID = guid,
                Identification = identification,
                IsNew = true,
                LanguageCode = languageCode,
                Name = name,
                Status = status,
                TimezoneName = timezoneName,
                UTC = utc
            };

            return location;
        }
    }
}
