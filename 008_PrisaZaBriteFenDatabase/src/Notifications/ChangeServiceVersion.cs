/*
 * Reloads the shared service version collection from the database whenever an important update
 * arrives. The notification ID and repository are not used, so any such change refreshes the whole
 * collection.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Locations;
using System;
namespace PrisaZa.BriteFen.Database.Notifications
{
    public class ChangeServiceVersion : DBChange
    {
        public override void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            if (IsImportantUpdate(Columns))
            {
                ServiceDetailsRepository.ServiceDetails = dbm.LoadServicesVersion();
                action?.Invoke($"ServiceDetail: Updated service version collection.");
            }
        }
    }
}
