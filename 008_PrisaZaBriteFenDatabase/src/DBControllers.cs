/*
 * Reads, from SQL Server, the service versions of type POSDATA that are attached to location
 * controllers, for one location or for all of them. The result is a list of ServiceDetails rows
 * that the base class DB fills through ReadList with FACTORY.Create. Each row carries a composite
 * string ID of the form ServiceVersionID:LocationID:ControllerID:ModelID.
 */
using Dapper;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Parsers;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.BriteFen.Database
{
    public class DBControllers : DB
    {
        string type;

        public DBControllers(DBID id, long processID, string connectionString, int delayAfterError, int commandTimeout, int commandTimeoutInterval, ParserType parserType)
            : base(id, processID, connectionString, delayAfterError, commandTimeout, commandTimeoutInterval, parserType)
        {
            // GetType() returns the runtime type, so a subclass instance would store its own class
            // name here.
            type = GetType().Name;
        } 

        /// <summary>
        /// A locationID of -1 selects every location; any other value limits the query to that
        /// location. Returns null when ReadList returns null.
        /// </summary>
        internal List<ServiceDetails> LoadServicesVersion(long locationID)
        {
            ConcurrentSortedList<long, ServiceDetails> services = null;

            if(locationID != -1)
            {
                // The ID column joins four numbers with colons, so version 5, location 12,
                // controller 3 and model 7 give "5:12:3:7". PARAMS.ServiceVersions supplies the
                // @locationID parameter.
                services = ReadList(FACTORY.Create<ServiceDetails>, @"SELECT SV.[ServiceVersionID]
             , CS.[LocationID]
             , CS.[ControllerID]
             , C.[ModelID]
             , CAST(SV.[ServiceVersionID] as varchar(20)) + ':' + CAST(CS.[LocationID] AS varchar(20)) + ':' + CAST(CS.[ControllerID] AS varchar(20)) + ':' + CAST( C.[ModelID] AS varchar(20)) as ID
            FROM [EZ360Controllers].[Controller].[ServiceVersions] SV 
             INNER JOIN [EZ360Controllers].[Controller].[Services] S ON SV.ServiceID = S.ServiceID 
             INNER JOIN [EZ360Controllers].[Controller].[ServiceTypes] ST ON S.ServiceTypeID = ST.ServiceTypeID
             INNER JOIN [EZ360Controllers].[Controller].[ControllerServices] CS ON CS.ServiceVersionID = SV.ServiceVersionID 
             INNER JOIN [EZ360Objects].[Location].[Controllers] C ON C.LocationID = CS.LocationID AND C.ControllerID = CS.ControllerID
            WHERE ST.Name = 'POSDATA'
                AND C.[ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
                AND SystemID = 1
                AND C.LocationID = @locationID", PARAMS.ServiceVersions(locationID));
            }
            else
            {
                // Same query as the location branch, minus the LocationID condition, so no
                // parameter object is passed.
                services = ReadList(FACTORY.Create<ServiceDetails>, @"SELECT SV.[ServiceVersionID]
             , CS.[LocationID]
             , CS.[ControllerID]
             , C.[ModelID]
			 , CAST(SV.[ServiceVersionID] as varchar(20)) + ':' + CAST(CS.[LocationID] AS varchar(20)) + ':' + CAST(CS.[ControllerID] AS varchar(20)) + ':' + CAST( C.[ModelID] AS varchar(20)) as ID
            FROM [EZ360Controllers].[Controller].[ServiceVersions] SV 
             INNER JOIN [EZ360Controllers].[Controller].[Services] S ON SV.ServiceID = S.ServiceID 
             INNER JOIN [EZ360Controllers].[Controller].[ServiceTypes] ST ON S.ServiceTypeID = ST.ServiceTypeID
             INNER JOIN [EZ360Controllers].[Controller].[ControllerServices] CS ON CS.ServiceVersionID = SV.ServiceVersionID 
             INNER JOIN [EZ360Objects].[Location].[Controllers] C ON C.LocationID = CS.LocationID AND C.ControllerID = CS.ControllerID
            WHERE ST.Name = 'POSDATA'
                AND C.[ModelID] NOT IN (0, 10, 100) -- UNDEFINED, ZENSALIXNVR, SERVER
			    AND SystemID = 1");
            }
                
            // A null from ReadList is passed straight to the caller instead of an empty list.
            if (services == null) return null;

            // Copies the collection's values into a new List.
            return services.Values.ToList();
        }
    }
}
