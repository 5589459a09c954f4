/*
 * Loads the controller service records used to reach POSDATA services, reading one joined SQL
 * query and tagging each row with an integer ID. The query combines service versions, services,
 * service types, controller services, controllers and optional connection URLs. Each row also gets
 * a colon-joined text identifier and has its URL columns normalised.
 */
using Dapper;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Collections.Generic;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public class ControllersDbContext : DbContext
    {
        public ControllersDbContext(long processID, string connectionString, int commandTimeout, int commandTimeoutInterval, ParserType parserType,  int databaseConnectionTries, int delayAfterDatabaseError) :
            base(processID, connectionString, commandTimeout, commandTimeoutInterval, parserType, "Controllers", databaseConnectionTries, delayAfterDatabaseError)
        {
        }

        /// <summary>
        /// Keeps only services of type 'POSDATA' bound with SystemID 1, on controllers whose
        /// ModelID is not 0, 10 or 100; controllers without a matching ConnectionURLs row still
        /// appear with empty URLs.
        /// </summary>
        public List<ServiceDetails> LoadServicesVersion()
        {
            var services = Read<ServiceDetails>(
                @"SELECT SV.[ServiceVersionID]
                , CS.[LocationID]
                , CS.[ControllerID]
                , C.[ModelID]
                , CAST(SV.[ServiceVersionID] as varchar(20)) + ':' + CAST(CS.[LocationID] AS varchar(20)) + ':' + CAST(CS.[ControllerID] AS varchar(20)) + ':' + CAST( C.[ModelID] AS varchar(20)) as Identifier
                , CASE WHEN LEN( ISNULL(CU.[URLAddress], '') ) > 1 AND RIGHT( ISNULL(CU.[URLAddress], ''), 1 ) <> '/' THEN ISNULL(CU.[URLAddress], '') + '/' ELSE ISNULL(CU.[URLAddress], '') END as ControllerInterfaceURLOptional
                , CASE WHEN LEN( ISNULL(CU.[ExtendedURLAddress], '') ) > 1 AND RIGHT( ISNULL(CU.[ExtendedURLAddress], ''), 1 ) <> '/' THEN ISNULL(CU.[ExtendedURLAddress], '') + '/' ELSE ISNULL(CU.[ExtendedURLAddress], '') END as ControllerInterfaceURLOptionalExtended
            FROM [EZ360Controllers].[Controller].[ServiceVersions] SV 
                INNER JOIN [EZ360Controllers].[Controller].[Services] S ON SV.ServiceID = S.ServiceID 
                INNER JOIN [EZ360Controllers].[Controller].[ServiceTypes] ST ON S.ServiceTypeID = ST.ServiceTypeID AND ST.Name = 'POSDATA'
                INNER JOIN [EZ360Controllers].[Controller].[ControllerServices] CS ON CS.ServiceVersionID = SV.ServiceVersionID AND CS.SystemID = 1
                INNER JOIN [EZ360Objects].[Location].[Controllers] C ON C.LocationID = CS.LocationID AND C.ControllerID = CS.ControllerID AND C.ModelID NOT IN (0, 10, 100)
                LEFT OUTER JOIN [EZ360Controllers].[Controller].[ConnectionURLs] CU ON C.ControllerInterfaceURL = CU.Name", null).AsList();

            // The ID is the .NET string hash of
            // "ServiceVersionID:LocationID:ControllerID:ModelID", so two different identifiers can
            // share an ID, and the value is not guaranteed to stay the same across processes or
            // runtime versions.
            if (services != null)
                foreach (var service in services)
                    service.ID = service.Identifier.GetHashCode();

            return services;
        }
    }
}
