/*
 * Mirrors location change notifications into the repository's Locations dictionary. Delete removes
 * the entry, Insert defers entirely to the DBChange base implementation, and Update reads the
 * location again through the objects context and copies each changed column onto the stored
 * instance. A Status change to 'N' removes the location instead of updating it. Outcomes are
 * reported through the optional action callback.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using System;
using System.Collections.Generic;
using System.Linq;
namespace PrisaZa.BriteFen.Database.Notifications
{
    public class ChangeLocation : DBChange
    {
        public override void Delete(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            if (repository.Locations.ContainsKey(ID))
            {
                var location = repository.Locations[ID];
                // Only the Locations entry is removed. Nothing here touches employees or registers
                // that refer to this location.
                repository.Locations.Remove(ID);
                action?.Invoke($"LOCATION: {location.Name}({location.ID}) has been removed from repository");
            }
            else
            {
                action?.Invoke($"LOCATION: does not exist ({ID}) in repository and has not been removed from repository");
            }
        }
        public override void Insert(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // There is no location-specific insert logic, so whatever DBChange.Insert does applies
            // here.
            base.Insert(action, dbm, repository);
        }
        public override void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            if (IsImportantUpdate(Columns))
            {
                if (repository.Locations.ContainsKey(ID))
                {
                    // The location is read before the stored entry is touched, so a missing
                    // database row leaves the repository unchanged and is only logged.
                    Location location = dbm.Objects.GetLocationById(repository, ID, DBOption.BY_IDS);
                    if (location != null)
                    {
                        Location stored = repository.Locations[ID];
                        foreach (var column in Columns)
                        {
                            switch (column)
                            {
                                case "Name":
                                    action?.Invoke($"LOCATION: {stored.Name}({stored.ID}) Name: ({stored.Name}) => ({location.Name})");
                                    stored.Name = location.Name;
                                    break;
                                case "DisplayAs":
                                    action?.Invoke($"LOCATION: {stored.Name}({stored.ID}) DisplayAs: ({stored.DisplayAs}) => ({location.DisplayAs})");
                                    stored.DisplayAs = location.DisplayAs;
                                    break;
                                // A BrandID change replaces the whole Brand reference with the one
                                // on the fresh object. The log reads Name on both brands, so both
                                // must be non-null here.
                                case "BrandID":
                                    action?.Invoke($"LOCATION: {stored.Name}({stored.ID}) Brand: ({stored.Brand.Name}) => ({location.Brand.Name})");
                                    stored.Brand = location.Brand;
                                    break;
                                case "CountryCode":
                                    action?.Invoke($"LOCATION: {stored.Name}({stored.ID}) CountryCode: ({stored.CountryCode}) => ({location.CountryCode})");
                                    stored.CountryCode = location.CountryCode;
                                    break;
                                case "LanguageCode":
                                    action?.Invoke($"LOCATION: {stored.Name}({stored.ID}) LanguageCode: ({stored.LanguageCode}) => ({location.LanguageCode})");
                                    stored.LanguageCode = location.LanguageCode;
                                    break;
                                case "CurrencyCode":
                                    action?.Invoke($"LOCATION: {stored.Name}({stored.ID}) CurrencyCode: ({stored.CurrencyCode}) => ({location.CurrencyCode})");
                                    stored.CurrencyCode = location.CurrencyCode;
                                    break;
                                case "Status":
                                    // Status 'N' removes the location and returns at once, so
                                    // columns after Status in the list are not applied. Columns
                                    // before it were already copied onto the now-removed object.
                                    // Any other status value changes nothing, not even a stored
                                    // Status.
                                    if (location.Status == 'N')
                                    {
                                        action?.Invoke($"LOCATION: {stored.Name} ({stored.ID}) Deleted from repository due to [Status] column update-set to 'N' (DISABLED).");
                                        repository.Locations.Remove(ID);
                                        return;
                                    }
                                    break;
                                case "UTC":
                                    action?.Invoke($"LOCATION: {stored.Name}({stored.ID}) UTC: ({stored.UTC}) => ({location.UTC})");
                                    stored.UTC = location.UTC;
                                    break;
                                // The TimezoneID column is applied by copying TimezoneName, so the
                                // log shows names rather than IDs.
                                case "TimezoneID":
                                    action?.Invoke($"LOCATION: {stored.Name}({stored.ID}) TimezoneID: ({stored.TimezoneName}) => ({location.TimezoneName})");
                                    stored.TimezoneName = location.TimezoneName;
                                    break;
                                case "Identification":
                                    action?.Invoke($"LOCATION: {stored.Name}({stored.ID}) Identification: ({stored.Identification}) => ({location.Identification})");
                                    stored.Identification = location.Identification;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        action?.Invoke($"LOCATION: does not exist ({ID}) in database and has not been updated in repository");
                        return;
                    }
                }
                else
                {
                    action?.Invoke($"LOCATION: does not exist ({ID}) in repository and has not been updated in repository");
                }
            }
        }
    }
}
